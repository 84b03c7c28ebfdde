/*
 * A GroupBox subclass that does all its own painting during WM_PAINT, through an off-screen double
 * buffer.
 */
using System.Windows.Forms;

public class DoubleBufferedGroupBox : System.Windows.Forms.GroupBox
{
    public DoubleBufferedGroupBox() 
    {
        // To fix flickering in the GroupBox.
        this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
        this.UpdateStyles();
	}
}
