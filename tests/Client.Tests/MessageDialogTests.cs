/*
 * Tests the message dialog by reaching its private buttons and picture box. Show is driven by a
 * poll that clicks a button once the dialog is open. Each button set is checked for which of the
 * three buttons are visible and what label and result each carries. Each icon case is checked for
 * an image in the picture box.
 */
using System;
using System.Windows.Forms;
using Xunit;
using R = SecureKBClient.Properties.Resources;

public class MessageDialogTests
{
    /// <summary>
    /// The dialog's buttons are the fields button1 to button3, and number picks one of them.
    /// </summary>
    private static Button Button(MessageDialog dialog, int number)
    {
        return (Button)TestSupport.Field(dialog, "button" + number);
    }

    [Fact]
    public void ShowReturnsTheClickedButtonsResult()
    {
        DialogResult result;
        using (TestSupport.Poll(() =>
        {
            MessageDialog dialog = TestSupport.OpenDialog();
            if (dialog == null)
            {
                return false;
            }
            // In the YesNo set button2 is Yes, as the table below shows, so Show must return Yes.
            Button(dialog, 2).PerformClick();
            return true;
        }))
        {
            result = MessageDialog.Show("Text", "Caption", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        Assert.Equal(DialogResult.Yes, result);
    }

    [Fact]
    public void EachButtonSetShowsItsLabelsAndResults()
    {
        // For each set: button1, button2, button3 as label and result, null where hidden.
        var cases = new[]
        {
            new { Set = MessageBoxButtons.OK, Shown = new[] { R.OkButtonText, null, null }, Results = new[] { DialogResult.OK } },
            new { Set = MessageBoxButtons.OKCancel, Shown = new[] { R.OkButtonText, R.CancelButtonText, null }, Results = new[] { DialogResult.OK, DialogResult.Cancel } },
            new { Set = MessageBoxButtons.RetryCancel, Shown = new[] { null, R.CancelButtonText, R.RetryButtonText }, Results = new[] { DialogResult.None, DialogResult.Cancel, DialogResult.Retry } },
            new { Set = MessageBoxButtons.YesNo, Shown = new[] { R.NoButtonText, R.YesButtonText, null }, Results = new[] { DialogResult.No, DialogResult.Yes } },
            new { Set = MessageBoxButtons.YesNoCancel, Shown = new[] { R.NoButtonText, R.CancelButtonText, R.YesButtonText }, Results = new[] { DialogResult.No, DialogResult.Cancel, DialogResult.Yes } },
            new { Set = MessageBoxButtons.AbortRetryIgnore, Shown = new[] { R.IgnoreButtonText, R.RetryButtonText, R.AbortButtonText }, Results = new[] { DialogResult.Ignore, DialogResult.Retry, DialogResult.Abort } },
        };
        foreach (var c in cases)
        {
            using (MessageDialog dialog = new MessageDialog("Text", "Caption", c.Set, MessageBoxIcon.None))
            {
                // Shown modeless so the buttons are laid out and visible, then closed before the
                // next set.
                dialog.Show();
                for (int i = 0; i < 3; i++)
                {
                    Button button = Button(dialog, i + 1);
                    // A null label means the button must be hidden, so visibility is checked for
                    // all three buttons in every set.
                    Assert.Equal(c.Shown[i] != null, button.Visible);
                    if (c.Shown[i] != null)
                    {
                        Assert.Equal(c.Shown[i], button.Text);
                        // Results is read only for visible buttons, which is why the RetryCancel
                        // entry has None at index 0 for its hidden button1.
                        Assert.Equal(c.Results[i], button.DialogResult);
                    }
                }
                dialog.Close();
            }
        }
    }

    [Fact]
    public void EveryIconCaseSetsAnImage()
    {
        // None is expected to set an image too, not leave the picture box empty.
        foreach (MessageBoxIcon icon in new[] { MessageBoxIcon.Error, MessageBoxIcon.Warning, MessageBoxIcon.Question, MessageBoxIcon.None, MessageBoxIcon.Information })
        {
            using (MessageDialog dialog = new MessageDialog("Text", "Caption", MessageBoxButtons.OK, icon))
            {
                Assert.NotNull(((PictureBox)TestSupport.Field(dialog, "messagePic")).Image);
            }
        }
    }
}
