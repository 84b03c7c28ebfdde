/*
 * Keeps the activation state for the main form and deletes stray data files. The constructor reads
 * the setting names and the data folder from resources and seeds the base Activated flag from the
 * parent form. SetActivated writes the flag back to both places. CheckActivation passes the parent
 * form's ClearSecondaryFlag as the callback to the base RunActivationCheck.
 */
using System;

using System.IO;
using System.Windows.Forms;
using System.Collections.ObjectModel;

class ActivationGridController : ActivationBase
{
    private String settingName;
    private String settingValue;
    private String dataFolder;
    private DataGridView gridView;
    private Collection<String> pendingItems = new Collection<string>();
    private MainForm parentForm;
    /// <summary>
    /// File names that RemoveStrayFiles leaves in place; each is appended directly to the data
    /// folder path when compared.
    /// </summary>
    private String[] keptFiles = { StringDecoder.Decode("ᓎᓜᓜᓔᓋᒖᓙᓖᒖᓒᓎᓡᓙᓕᓘᓛᓎᒗᓊᓙᓖ"), StringDecoder.Decode("ᓎᓜᓜᓔᓋᒖᓙᓖᒖᓒᓎᓡᓙᓕᓘᓛᓎᓋᒗᓊᓙᓖ"), StringDecoder.Decode("ᓎᓜᓜᓔᓋᒖᓙᓖᒖᓏᓒᓛᓎᓏᓘᓡᒗᓊᓙᓖ") };

    public ActivationGridController(DataGridView gridView, MainForm parentForm, LicenseValidator validator)
    {
        try
        {
            this.settingName = SecureKBClient.Properties.Resources.ActivationSettingName;
            this.settingValue = SecureKBClient.Properties.Resources.ActivationSettingValue;
            this.dataFolder = SecureKBClient.Properties.Resources.DataFolderName;
            this.gridView = gridView;
            this.parentForm = parentForm;
            this.Validator = validator;
            // Runs last, so if an earlier step throws one of the caught exceptions, the flag keeps
            // its default and the later fields stay unset.
            base.Activated = this.parentForm.IsActivationFlagSet();
        }
        catch (ArgumentException)
        {
        }
        catch (System.Threading.ThreadStateException)
        {
        }
        catch (System.OutOfMemoryException)
        {
        }
    }

    public Boolean CheckActivation()
    {
        return this.RunActivationCheck(new ActivationBase.ActivationCallback(this.parentForm.ClearSecondaryFlag));
    }

    public Boolean IsActivated()
    {
        return base.Activated;
    }

    public void SetActivated(Boolean activated)
    {
        base.Activated = activated;
        // Mirrors the new value to the parent form so that the base flag and the form's flag stay
        // equal.
        this.parentForm.SetActivationFlag(base.Activated);
    }

    /// <summary>
    /// Deletes every matching file in the data folder except the expected ones.
    /// </summary>
    public void CleanUp()
    {
        RemoveStrayFiles();
    }

    private void RemoveStrayFiles()
    {
        try
        {
            // The folder is CommonApplicationData, then the PathSeparator resource, then the data
            // folder name; only its top level is searched, using the DataFileSearchPattern
            // resource.
            String path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + SecureKBClient.Properties.Resources.PathSeparator + this.dataFolder;
            String[] files = Directory.GetFiles(path, SecureKBClient.Properties.Resources.DataFileSearchPattern, SearchOption.TopDirectoryOnly);
            for (int counter = 0; counter < files.Length; counter++)
            {
                Boolean keep = false;
                for (int counter2 = 0; counter2 < keptFiles.Length; counter2++)
                {
                    // A file is kept when its full path equals path followed directly by a kept
                    // name, compared ignoring case.
                    String keptPath = path + keptFiles[counter2];
                    if (files[counter].Equals(keptPath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        keep = true;
                        break;
                    }
                }
                if (!keep)
                {
                    // Any exception, such as a locked file, ends the whole loop in the catch
                    // below, so files later in the list are left undeleted.
                    File.Delete(files[counter]);
                }
            }
        }
        catch (Exception)
        {
            // do nothing
        }
    }

    /// <summary>
    /// fileName is appended to the folder path. FileInfo.Length throws if that file does not
    /// exist.
    /// </summary>
    private void SearchForSignedNode(String fileName, System.ComponentModel.BackgroundWorker worker)
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        path += SecureKBClient.Properties.Resources.PathSeparator + this.dataFolder;
        path += fileName;

        FileInfo info = new FileInfo(path);
        // The file length is cast to int and passed, with the worker and the fixed arguments 1,
        // true and true, to the base WritePercentComplete.
        base.WritePercentComplete(1, true, (int)info.Length, true, worker);
    }
}
