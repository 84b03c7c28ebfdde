/*
 * Tests the two custom controls. A subclass exposes the protected OnDrawItem so that one row can
 * be drawn onto a bitmap. The list box's horizontal extent is compared with the width of the file
 * description, the item text and the file's icon, measured the same way. The group box test reads
 * the protected GetStyle by reflection to check painting styles that a plain GroupBox lacks.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class ControlsTests
{
    private class DrawableFileListBox : FileListBox
    {
        public void DrawRow(int index)
        {
            using (Bitmap bitmap = new Bitmap(Width, ItemHeight))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                OnDrawItem(new DrawItemEventArgs(g, Font, new Rectangle(0, 0, Width, ItemHeight), index, DrawItemState.None));
            }
        }
    }

    /// <summary>
    /// Expected width is the measured text of description, item and two spaces, cut to an int, plus
    /// the width of the file's associated icon.
    /// </summary>
    private static int ExpectedExtent(Control control, string path, string item)
    {
        using (Graphics g = control.CreateGraphics())
        {
            string description = FileVersionInfo.GetVersionInfo(path).FileDescription + " " + item + " ";
            return (int)g.MeasureString(description, control.Font).Width + Icon.ExtractAssociatedIcon(path).Width;
        }
    }

    [Fact]
    public void FileListBoxDrawsRowsFromBasePathOrFullPathsAndClears()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        // The test expects this library in its own folder, so it has version info and an icon to
        // measure.
        string name = "xunit.core.dll";
        using (Form form = new Form())
        using (DrawableFileListBox box = new DrawableFileListBox { Width = 200 })
        {
            form.Controls.Add(box);
            form.Show();
            box.SetBasePath(folder);
            box.Items.Add(name);
            box.DrawRow(0);
            Assert.Equal(ExpectedExtent(box, folder + name, name), box.HorizontalExtent);

            // Clearing is expected to reset the extent to zero as well as empty the items.
            box.ClearItems();
            Assert.Empty(box.Items);
            Assert.Equal(0, box.HorizontalExtent);

            // With names only, the item is the full path, and that full path is the text expected
            // in the measurement.
            box.SetShowNamesOnly(true);
            box.Items.Add(folder + name);
            box.DrawRow(0);
            Assert.Equal(ExpectedExtent(box, folder + name, folder + name), box.HorizontalExtent);

            // A missing file draws nothing and leaves the extent alone.
            box.Items.Add(folder + "missing.dll");
            box.DrawRow(1);
            Assert.Equal(ExpectedExtent(box, folder + name, folder + name), box.HorizontalExtent);
        }
    }

    [Fact]
    public void DoubleBufferedGroupBoxUsesDoubleBufferedUserPaint()
    {
        MethodInfo getStyle = typeof(Control).GetMethod("GetStyle", BindingFlags.Instance | BindingFlags.NonPublic);
        ControlStyles[] wanted = { ControlStyles.UserPaint, ControlStyles.AllPaintingInWmPaint, ControlStyles.OptimizedDoubleBuffer };
        // True only when the control has all three styles set.
        Func<Control, bool> hasAll = c => Array.TrueForAll(wanted, style => (bool)getStyle.Invoke(c, new object[] { style }));
        using (GroupBox plain = new GroupBox())
        using (DoubleBufferedGroupBox box = new DoubleBufferedGroupBox { Size = new Size(50, 50) })
        using (Bitmap bitmap = new Bitmap(50, 50))
        {
            Assert.False(hasAll(plain));
            Assert.True(hasAll(box));
            // Painting once to a bitmap shows that drawing with these styles runs without
            // throwing.
            box.DrawToBitmap(bitmap, new Rectangle(0, 0, 50, 50));
        }
    }
}
