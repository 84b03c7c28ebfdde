using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

/// <summary>
/// Owner-drawn list of files whose rows share one height and are painted in OnDrawItem.
/// </summary>
public class FileListBox : System.Windows.Forms.ListBox
{
    // The dllpath private member and its accessor methods
    // implement a read/write base path.
    private string dllpath = "";
    private bool externalfiles;

    // Initialization.
    public FileListBox()
    {
        // Initialize properties.
        this.DrawMode = DrawMode.OwnerDrawFixed;
    }

    public string GetBasePath()
    {
        return this.dllpath;
    }

    public void SetBasePath(string value)
    {
        this.dllpath = value;
    }

    public bool GetShowNamesOnly()
    {
        return this.externalfiles;
    }

    public void SetShowNamesOnly(bool value)
    {
        this.externalfiles = value;
    }

    public void ClearItems()
    {
        Items.Clear();
        // Reset here because drawing only ever raises the extent, never lowers it.
        HorizontalExtent = 0;
    }

    // Each row has two parts. The icon of the file is on the left. It is square and its size
    // is determined by the height of the row. The description of the file is on the right.
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        try
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            // Obtain bounding rectangle for the current drawing item and its row index.
            Rectangle r = e.Bounds;

            // If there are items
            if (Items.Count > 0)
            {
                // Prepare the path to the file.
                string item = (string)Items[e.Index];
                string path;
                // An external item is used as a full path; otherwise the base path is joined with
                // no separator added, so it must end in one, as "dir\" + "a.dll".
                if (this.externalfiles)
                    path = item;
                else
                    path = this.dllpath + item;
                
                // Obtain version info and icon for the file.
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(path);
                Icon iconForFile = Icon.ExtractAssociatedIcon(path);

                // Obtain the square-shaped rectangle for the icon on the left.
                Rectangle ri = GetLeftSquareRect(r);

                // Prepare a string consisting of the FileDescription and the item.
                string descrip = ver.FileDescription + " " + item + " ";

                // Draw the icon and the string.
                e.Graphics.DrawIcon(iconForFile, ri);
                // Centres the text vertically, so a 16-pixel row and a 12-pixel font put it 2
                // pixels below the row top.
                using (SolidBrush brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(descrip, this.Font,
                        brush, r.Left+ri.Width, r.Top+r.Height/2-this.Font.Height/2);

                // Calculate the actual width taken by the string and assign the new width to the HorizontalExtent,
                // if it is larger than the current HorizontalExtent.
                SetHorizontalExtent(descrip, iconForFile);
                iconForFile.Dispose();
            }
            else
            {
                // Reached only when the list is empty, and shows the control's own text at the top
                // left.
                using (SolidBrush brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(this.ToString(), this.Font,
                        brush, r.Left, r.Top);
            }
        }
        // When no versioninfo is available, just don't display anything.
        catch (System.ArgumentException)
        {
        }
        // Nor when the file is missing, as when the base path lacks its trailing separator.
        catch (System.IO.FileNotFoundException)
        {
        }

        // Base class invocation.
        base.OnDrawItem(e);
    }

    // Determines a square shaped rectangle on the left, given a wider rectangle.
    private Rectangle GetLeftSquareRect(Rectangle cr)
    {
        Rectangle r = cr;
        // One pixel shorter than the row and as wide as it is tall, so a 16-pixel row gives a 15
        // by 15 icon.
        r.Height--;
        r.Width = r.Height; //Adjust icon rectangle from item rectangle height (avoid clipping!)	
        return r;
    }

    // Compare a width of the added string and icon and update the HorizontalExtent.
    private void SetHorizontalExtent(
        string s,   // String for the description
        Icon   ic   // Icon for the file
        )
    {
        int width;
        using (Graphics g = this.CreateGraphics())
        {
            width = (int)g.MeasureString(s, this.Font).Width;
        }

        // Add the width of the icon.
        width += ic.Width;      

        // If this (icon + string) is a wider than the current HorizontalExtent, assign it.
        if (width > this.HorizontalExtent)
            this.HorizontalExtent = width;
    }
}
