using System;
using System.Net;
using System.Text;

/// <summary>
/// Asks the licence server about a machine id. Only the server's accepting answer passes.
/// </summary>
class LicenseValidator
{
    /// <summary>
    /// No answer, an error or any other answer refuses.
    /// </summary>
    public Boolean IsAccepted(String machineId)
    {
        using (WebClient client = new WebClient())
        {
            String answer = WebDownloader.DownloadTextWithEncoding(client, SecureKBClient.Properties.Resources.LicenseServerUrl + machineId, Encoding.UTF8);
            return answer == SecureKBClient.Properties.Resources.ActivationSettingValue;
        }
    }
}
