/*
 * Loads the working document and, when its DefaultIdNode value differs from the expected one,
 * rebuilds the file while keeping the session, admin and hardware IDs. It then adds the expected
 * default ID after the hardware ID node and saves.
 */
using System;
using System.Text;

class MigratingConfigDocument : ConfigDocument
{
    private String expectedDefaultId;

    public MigratingConfigDocument(string defaultDocFilename, string workingDocFilename, string defaultDocBaseDir, string workingDocBaseDir, string rootNode, Boolean workingDocNeedsUserPermissions, String expectedDefaultId)
        : base(defaultDocFilename, workingDocFilename, defaultDocBaseDir, workingDocBaseDir, rootNode, workingDocNeedsUserPermissions)
    {
        this.expectedDefaultId = expectedDefaultId;
    }

    protected override bool LoadDocument(bool reinit)
    {
        bool returnVal = false;
        try
        {
            // The base load must succeed first so that the navigator is set; otherwise GetString
            // would reach Navigator, which calls this override again.
            if (base.LoadDocument(false))
            {
                String existingDefaultHWID;
                try
                {
                    existingDefaultHWID = this.GetString(SecureKBClient.Properties.Resources.DefaultIdNode);
                }
                catch (AppException)
                {
                    existingDefaultHWID = StringDecoder.Decode("");
                }
                if (existingDefaultHWID != this.expectedDefaultId)
                {
                    // The three values are read before the reload with reinit true, which lets
                    // EnsureWorkingDocument replace the file; if any of them is missing,
                    // AppException is thrown and the method returns false without rebuilding.
                    String sessionId = this.GetString(SecureKBClient.Properties.Resources.SessionIdNode);
                    String adminId = this.GetString(SecureKBClient.Properties.Resources.AdminIdNode);
                    String hardwareId = this.GetString(SecureKBClient.Properties.Resources.HardwareIdNode);
                    if (base.LoadDocument(true))
                    {
                        this.SetNodeValue(SecureKBClient.Properties.Resources.SessionIdNode, sessionId);
                        this.SetNodeValue(SecureKBClient.Properties.Resources.AdminIdNode, adminId);
                        this.SetNodeValue(SecureKBClient.Properties.Resources.HardwareIdNode, hardwareId);

                        InsertNewNode(SecureKBClient.Properties.Resources.HardwareIdNode, expectedDefaultId);
                        // The result is the Save result, so a rebuilt document that cannot be
                        // written makes the load return false.
                        returnVal = Save();
                    }
                }
                else
                {
                    returnVal = true;
                }
            }
        }
        catch (AppException)
        {
            returnVal = false;
        }
        return returnVal;
    }
}
