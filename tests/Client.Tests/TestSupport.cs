using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Forms share one message loop under Mono, and BackgroundTask and the settings files are shared
// state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSupport
{
    public static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    public static string NewTempFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// Runs code on every tick of a timer until it returns true, while the caller's modal loop runs.
    /// </summary>
    public static System.Windows.Forms.Timer Poll(Func<bool> step)
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) => { if (step()) timer.Stop(); };
        timer.Start();
        return timer;
    }

    public static MessageDialog OpenDialog()
    {
        return Application.OpenForms.OfType<MessageDialog>().FirstOrDefault(f => f.Visible);
    }
}

/// <summary>
/// An HTTP server on loopback that answers each path from a table, and 404 for any other.
/// </summary>
sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public LoopbackServer(string prefix, IDictionary<string, byte[]> answers)
    {
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body;
                    if (!answers.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    {
                        context.Response.StatusCode = 404;
                        body = new byte[0];
                    }
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was closed.
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }
}
