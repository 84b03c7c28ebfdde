/*
 * Builds a window holding a group box that fills it, with a list box naming each .dll file in the
 * program's folder. The folder path is given to the list box as its base path, and only bare file
 * names are added as items.
 */
using System;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Hosts the two controls: a DoubleBufferedGroupBox holding a FileListBox of the .dll files beside
/// this program.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        // Trimming and then appending exactly one separator makes /opt/app and /opt/app/ both
        // become /opt/app/.
        string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        FileListBox files = new FileListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
        files.SetBasePath(folder);
        foreach (string path in Directory.GetFiles(folder, "*.dll"))
        {
            files.Items.Add(Path.GetFileName(path));
        }
        DoubleBufferedGroupBox group = new DoubleBufferedGroupBox { Dock = DockStyle.Fill, Text = "Libraries" };
        group.Controls.Add(files);
        Form form = new Form { Text = "Controls example", ClientSize = new System.Drawing.Size(480, 240) };
        form.Controls.Add(group);
        Application.Run(form);
    }
}
