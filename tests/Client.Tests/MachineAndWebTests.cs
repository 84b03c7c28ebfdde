/*
 * Checks that the machine id is 40 hex digits and is the same on a second call. Also checks that
 * each WebDownloader helper reads from a local HTTP server, and gives false or null for a path the
 * server does not answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class MachineAndWebTests
{
    [Fact]
    public void MachineIdIsStableHash()
    {
        string id = MachineIdentity.GetMachineId();
        Assert.Matches(new Regex("^[0-9A-Fa-f]{40}$"), id);
        Assert.Equal(id, MachineIdentity.GetMachineId());
    }

    [Fact]
    public void WebDownloaderReadsFromServerAndFailsOnMissingResource()
    {
        // A free local port on each run keeps the test server clear of other listeners.
        string prefix = "http://127.0.0.1:" + TestSupport.FreePort() + "/";
        Dictionary<string, byte[]> answers = new Dictionary<string, byte[]>
        {
            { "/utf16", Encoding.Unicode.GetBytes("wide text") },
            { "/utf8", Encoding.UTF8.GetBytes("plain text") },
        };
        string file = Path.Combine(TestSupport.NewTempFolder(), "copy.bin");
        using (new LoopbackServer(prefix, answers))
        using (WebClient client = new WebClient())
        {
            Assert.True(WebDownloader.TryDownloadFile(client, prefix + "utf8", file));
            Assert.Equal("plain text", File.ReadAllText(file));
            Assert.Equal(answers["/utf16"], WebDownloader.DownloadBytesNoCache(client, prefix + "utf16"));
            // DownloadText is expected to turn the UTF-16 bytes back into the text without being
            // told the encoding.
            Assert.Equal("wide text", WebDownloader.DownloadText(client, prefix + "utf16"));
            Assert.Equal("plain text", WebDownloader.DownloadTextWithEncoding(client, prefix + "utf8", Encoding.UTF8));

            // The server has no answer for this path, so every helper must fail: false for the
            // file copy and null for the others.
            Assert.False(WebDownloader.TryDownloadFile(client, prefix + "missing", file + ".2"));
            Assert.Null(WebDownloader.DownloadBytesNoCache(client, prefix + "missing"));
            Assert.Null(WebDownloader.DownloadText(client, prefix + "missing"));
            Assert.Null(WebDownloader.DownloadTextWithEncoding(client, prefix + "missing", Encoding.UTF8));
        }
    }
}
