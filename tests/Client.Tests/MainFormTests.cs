/*
 * Runs the main window against the real settings file and data folder under the common application
 * data folder. The tests check that starting the window deletes a stray data file and shows the
 * not-activated message. They also check that a refused check clears the secondary flag, that a
 * new window reads back an activation flag set through the controller, and that clean-up keeps the
 * controller's listed files. Private fields are reached through TestSupport.Field, and StoredValue
 * reads the saved XML itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using R = SecureKBClient.Properties.Resources;

public class MainFormTests
{
    private static string DataFolder()
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + R.PathSeparator + R.DataFolderName;
        // Created first so the test can write into it even if the program has never run.
        Directory.CreateDirectory(path);
        return path;
    }

    private static string StoredValue(string node)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + R.PathSeparator + R.SettingsFolderName
            + R.PathSeparator + R.SettingsFileName);
        // Reads from the saved file, not from the form's document, so a match proves Save wrote
        // the value.
        return doc.SelectSingleNode("/" + R.SettingsRootNode + "/" + node).InnerText;
    }

    private static void SetSecondaryFlag(MainForm form)
    {
        ConfigDocument settings = (ConfigDocument)TestSupport.Field(form, "settings");
        // A non-empty value saved first means a later empty value can only come from the code
        // under test.
        settings.SetNodeValue(R.SecondaryFlagNode, "set");
        Assert.True(settings.Save());
    }

    [Fact]
    public void ProgramStartsCleansDataFolderAndSaysNotActivated()
    {
        string stray = DataFolder() + "stray.tmp";
        File.WriteAllText(stray, "x");
        string shownText = null;
        int ticks = 0;
        using (MainForm form = new MainForm())
        using (TestSupport.Poll(() =>
        {
            // A dialog shown while the form loads is found here and dismissed with its first
            // button, and its text is kept for the assertion.
            MessageDialog dialog = TestSupport.OpenDialog();
            if (dialog != null)
            {
                shownText = ((RichTextBox)TestSupport.Field(dialog, "messageTextBox")).Text;
                ((Button)TestSupport.Field(dialog, "button1")).PerformClick();
                return false;
            }
            // The window closes once the message was seen, or after some seconds without it.
            if (form.Visible && (shownText != null || ++ticks > 50))
            {
                form.Close();
                return true;
            }
            return false;
        }))
        {
            Application.Run(form);
        }
        Assert.Equal(R.NotActivatedText, shownText);
        Assert.False(File.Exists(stray));
    }

    [Fact]
    public void RefusedCheckClearsTheSecondaryFlag()
    {
        using (MainForm form = new MainForm())
        {
            SetSecondaryFlag(form);
            ActivationGridController controller = (ActivationGridController)TestSupport.Field(form, "activationController");
            // The check is expected to be refused here, and the refusal must clear the stored
            // flag.
            Assert.False(controller.CheckActivation());
            Assert.Equal("", StoredValue(R.SecondaryFlagNode));
        }
    }

    [Fact]
    public void CheckIsRefusedByAnyOtherAnswerOrWithoutValidator()
    {
        Uri server = new Uri(R.LicenseServerUrl);
        string prefix = server.GetLeftPart(UriPartial.Authority) + "/";
        Dictionary<string, byte[]> answers = new Dictionary<string, byte[]>();
        using (MainForm form = new MainForm())
        using (new LoopbackServer(prefix, answers))
        {
            // Cases are no answer (null leaves the path unanswered), an empty body, the accepted
            // value with a trailing space, and another word. All must be refused, since only an
            // exact match passes.
            foreach (string answer in new[] { null, "", R.ActivationSettingValue + " ", "refused" })
            {
                answers.Clear();
                if (answer != null)
                {
                    answers[server.AbsolutePath] = Encoding.UTF8.GetBytes(answer);
                }
                SetSecondaryFlag(form);
                Assert.False(new ActivationGridController(new DataGridView(), form, new LicenseValidator()).CheckActivation());
                Assert.Equal("", StoredValue(R.SecondaryFlagNode));
            }
            SetSecondaryFlag(form);
            // Without a validator the check fails at once and still runs the callback.
            Assert.False(new ActivationGridController(new DataGridView(), form, null).CheckActivation());
            Assert.Equal("", StoredValue(R.SecondaryFlagNode));
        }
    }

    [Fact]
    public void ActivationFlagIsStoredAndReadBack()
    {
        foreach (bool activated in new[] { true, false })
        {
            using (MainForm form = new MainForm())
            {
                ActivationGridController controller = (ActivationGridController)TestSupport.Field(form, "activationController");
                controller.SetActivated(activated);
                Assert.Equal(activated, controller.IsActivated());
                Assert.Equal(activated, form.IsActivationFlagSet());
                Assert.Equal(activated ? R.ActivationSettingValue : "", StoredValue(R.ActivationSettingName));
            }
            using (MainForm fresh = new MainForm())
            {
                // A new window and a controller with no validator must still report the flag the
                // previous window saved.
                Assert.Equal(activated, new ActivationGridController(new DataGridView(), fresh, null).IsActivated());
            }
        }
    }

    [Fact]
    public void CleanUpDeletesStrayFilesAndKeepsExpectedOnes()
    {
        string folder = DataFolder();
        using (MainForm form = new MainForm())
        {
            ActivationGridController controller = (ActivationGridController)TestSupport.Field(form, "activationController");
            // The controller's own list of kept names drives the test, so it follows whatever
            // names the controller keeps.
            string[] kept = (string[])TestSupport.Field(controller, "keptFiles");
            foreach (string name in kept)
            {
                File.WriteAllText(folder + name, "keep");
            }
            File.WriteAllText(folder + "stray.dat", "x");
            controller.CleanUp();
            Assert.False(File.Exists(folder + "stray.dat"));
            foreach (string name in kept)
            {
                Assert.True(File.Exists(folder + name));
                // Kept files are removed afterwards so they do not stay in the shared data folder.
                File.Delete(folder + name);
            }
        }
    }
}
