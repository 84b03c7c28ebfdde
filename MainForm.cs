using System;
using System.Windows.Forms;

/// <summary>
/// The main window. Its settings document stores the activation flag and the secondary flag that
/// the activation controller keeps in step.
/// </summary>
public class MainForm : Form
{
    private DataGridView activationGrid;
    private ConfigDocument settings;
    private ActivationGridController activationController;

    public MainForm()
    {
        this.activationGrid = new DataGridView();
        this.activationGrid.Dock = DockStyle.Fill;
        this.Controls.Add(this.activationGrid);
        this.Text = SecureKBClient.Properties.Resources.MainWindowTitle;
        this.ClientSize = new System.Drawing.Size(600, 400);

        // The working copy lives in its own folder, apart from the data folder that CleanUp prunes.
        this.settings = new MigratingConfigDocument(SecureKBClient.Properties.Resources.DefaultSettingsFileName,
            SecureKBClient.Properties.Resources.SettingsFileName,
            AppDomain.CurrentDomain.BaseDirectory,
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + SecureKBClient.Properties.Resources.PathSeparator + SecureKBClient.Properties.Resources.SettingsFolderName,
            SecureKBClient.Properties.Resources.SettingsRootNode,
            true,
            MachineIdentity.GetMachineId());
        this.activationController = new ActivationGridController(this.activationGrid, this, new LicenseValidator());
        this.Load += new EventHandler(this.MainForm_Load);
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
        this.activationController.CleanUp();
        this.activationController.SetActivated(this.activationController.CheckActivation());
        if (!this.activationController.IsActivated())
        {
            MessageDialog.Show(SecureKBClient.Properties.Resources.NotActivatedText, SecureKBClient.Properties.Resources.NotActivatedCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// The stored activation flag. False when the settings cannot be read.
    /// </summary>
    public Boolean IsActivationFlagSet()
    {
        try
        {
            return this.settings.GetString(SecureKBClient.Properties.Resources.ActivationSettingName) == SecureKBClient.Properties.Resources.ActivationSettingValue;
        }
        catch (AppException)
        {
            return false;
        }
    }

    public void SetActivationFlag(Boolean activated)
    {
        this.SetFlag(SecureKBClient.Properties.Resources.ActivationSettingName, activated ? SecureKBClient.Properties.Resources.ActivationSettingValue : String.Empty);
    }

    /// <summary>
    /// Called back when the activation check is refused.
    /// </summary>
    public void ClearSecondaryFlag()
    {
        this.SetFlag(SecureKBClient.Properties.Resources.SecondaryFlagNode, String.Empty);
    }

    private void SetFlag(String node, String value)
    {
        try
        {
            this.settings.SetNodeValue(node, value);
            this.settings.Save();
        }
        catch (AppException)
        {
        }
    }
}
