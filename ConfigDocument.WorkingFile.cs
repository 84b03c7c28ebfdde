using System;

using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

partial class ConfigDocument
{
    /// <summary>
    /// Copies the default document over the working file when reinit is true or the working file
    /// is missing. Returns true when the working file is there afterwards.
    /// </summary>
    protected Boolean EnsureWorkingDocument(string workingDocPath, Boolean reinit)
    {
        try
        {
            if (reinit || !File.Exists(workingDocPath))
            {
                string defaultDocPath = this.defaultDocBaseDir + this.pathSeparator + this.defaultDocFilename;
                if (!File.Exists(defaultDocPath))
                {
                    return false;
                }
                Directory.CreateDirectory(this.workingDocBaseDir);
                File.Copy(defaultDocPath, workingDocPath, true);
                if (this.workingDocNeedsUserPermissions)
                {
                    GrantUsersModify(workingDocPath);
                }
            }
            return File.Exists(workingDocPath);
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// Lets every local user change the working file. Where the platform has no file ACLs the
    /// file stays as it was created.
    /// </summary>
    private static void GrantUsersModify(string path)
    {
        try
        {
            FileSecurity security = File.GetAccessControl(path);
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.Modify, AccessControlType.Allow));
            File.SetAccessControl(path, security);
        }
        catch (PlatformNotSupportedException)
        {
        }
    }
}
