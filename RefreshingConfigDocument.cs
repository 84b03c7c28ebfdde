/*
 * Loads the working document and, when its DefaultIdNode value differs from the expected one,
 * reloads with reinit true, inserts the expected default ID after the InsertionAnchorNode node and
 * saves. Unlike MigratingConfigDocument, it copies no existing values across.
 */
using System;
using System.Text;

class RefreshingConfigDocument : ConfigDocument
{
    private String expectedDefaultId;

    public RefreshingConfigDocument(string defaultDocFilename, string workingDocFilename, string defaultDocBaseDir, string workingDocBaseDir, string rootNode, Boolean workingDocNeedsUserPermissions, String expectedDefaultId)
        : base(defaultDocFilename, workingDocFilename, defaultDocBaseDir, workingDocBaseDir, rootNode, workingDocNeedsUserPermissions)
    {
        this.expectedDefaultId = expectedDefaultId;
    }

    protected override bool LoadDocument(bool reinit)
    {
        bool returnVal = false;
        try
        {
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
                    if(base.LoadDocument(true))
                    {
                        // If the anchor node is missing, InsertNewNode returns false, which is not
                        // checked, and Save still writes the reloaded document.
                        InsertNewNode(SecureKBClient.Properties.Resources.InsertionAnchorNode, expectedDefaultId);
                        returnVal = Save();
                    }
                }
                else
                {
                    // A matching ID needs no rewrite and counts as a successful load.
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
