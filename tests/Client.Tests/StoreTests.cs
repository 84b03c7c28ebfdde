/*
 * Tests the client's storage pieces: a single-instance background task, a list that saves each
 * change to a protected file at once, the file store that writes to disk or isolated storage, and
 * the text codec that joins items with a separator. The list tests seed their files through the
 * store and the codec, so a change in either shows up here as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty folder.
    /// </summary>
    private readonly string dir = TestSupport.NewTempFolder();
    private readonly TextListCodec codec = new TextListCodec();

    /// <summary>
    /// Records the thread's name and background flag, then signals Started so the test reads them
    /// only after they are set.
    /// </summary>
    private class Worker : BackgroundTask
    {
        public string ThreadName;
        public bool Background;
        public ManualResetEvent Started = new ManualResetEvent(false);
        public bool EndsAtOnce;

        protected override void Run()
        {
            ThreadName = Thread.CurrentThread.Name;
            Background = Thread.CurrentThread.IsBackground;
            Started.Set();
            // Without EndsAtOnce, Run returns only once stopRequested is set.
            while (!stopRequested && !EndsAtOnce)
            {
                Thread.Sleep(10);
            }
        }
    }

    [Fact]
    public void BackgroundTaskRunsOneAtATimeAndStops()
    {
        Worker first = new Worker();
        // The later asserts show the first argument sets IsBackground and the second sets the
        // thread name.
        Assert.True(first.StartThread(true, "worker"));
        Assert.True(first.Started.WaitOne(5000));
        Worker second = new Worker();
        Assert.True(first.ThreadIsRunning);
        Assert.Equal("worker", first.ThreadName);
        Assert.True(first.Background);
        // A second task cannot start while the first is running, even though it is a different
        // instance.
        Assert.False(second.Start());

        first.Stop(false);
        Assert.False(first.ThreadIsRunning);
        Assert.True(second.Start());
        second.Stop(false);
        Assert.False(second.ThreadIsRunning);

        // A task whose Run returns on its own can be stopped and started again.
        Worker ended = new Worker { EndsAtOnce = true };
        Assert.True(ended.Start());
        Assert.True(ended.Started.WaitOne(5000));
        // Waits until Run has returned by itself, so Stop is called on a thread that has already
        // ended.
        while (ended.ThreadIsRunning)
        {
            Thread.Sleep(10);
        }
        ended.Stop(false);
        Assert.True(ended.Start());
        ended.Stop(false);
    }

    [Fact]
    public void LockedStringListLoadsChangesAndSavesAtOnce()
    {
        string file = Path.Combine(dir, "list.dat");
        Assert.True(new ProtectedFileStore<string>().TrySaveCollection(new List<string> { "a", "b", "c" }, codec, file, false));
        LockedStringList list = new LockedStringList(file);
        Assert.True(list.Load());
        Assert.Equal(3, list.Count);
        Assert.Equal(new[] { "a", "b", "c" }, list.Cast<string>());
        // Each item is followed by the separator, which gives a trailing one: "a", "b" and "c"
        // become a, sep, b, sep, c, sep.
        Assert.Equal(string.Join(codec.Separator(), "a", "b", "c", ""), list.DbToClientStr);
        Assert.True(list.SetState(1, true));
        // Index 3 is out of range for a list of three.
        Assert.False(list.SetState(3, true));

        Assert.True(list.RemoveAt(0));
        Assert.False(list.RemoveAt(5));
        // A second instance that reads the file shows RemoveAt has already saved.
        LockedStringList fresh = new LockedStringList(file);
        fresh.Load();
        Assert.Equal(new[] { "b", "c" }, fresh.Cast<string>());
        // ClearInMemory leaves the file alone, unlike ClearAll below.
        fresh.ClearInMemory();
        Assert.Equal(0, fresh.Count);

        Assert.True(list.ClearAll());
        LockedStringList cleared = new LockedStringList(file);
        cleared.Load();
        Assert.Equal(0, cleared.Count);

        // A save that cannot write reports failure, keeps the file and reloads it.
        Assert.True(new ProtectedFileStore<string>().TrySaveCollection(new List<string> { "d", "e" }, codec, file, false));
        Assert.True(list.Load());
        ((ICollection<string>)TestSupport.Field(list, "items")).Add("f" + codec.Separator());
        Assert.False(list.RemoveAt(0));
        // After the failed save the list holds what is on disk, not the in-memory change.
        Assert.Equal(new[] { "d", "e" }, list.Cast<string>());
    }

    [Fact]
    public void ProtectedFileStoreRoundTripsToFileAndIsolatedStorage()
    {
        // The "sub" folder does not exist yet, so saving has to create it.
        string file = Path.Combine(dir, "sub", "store.dat");
        string isolated = "client-tests/" + Guid.NewGuid().ToString("N") + ".dat";
        List<string> items = new List<string> { "first secret", "second" };
        ProtectedFileStore<string> store = new ProtectedFileStore<string>();
        Assert.True(store.TrySaveCollection(items, codec, file, false));
        // The last argument, true, selects isolated storage; the Guid keeps names apart across
        // runs.
        Assert.True(store.TrySaveCollection(items, codec, isolated, true));

        List<string> fromFile = new List<string>();
        List<string> fromIsolated = new List<string>();
        Assert.True(store.TryLoadCollection(fromFile, codec, file, false));
        Assert.True(store.TryLoadCollection(fromIsolated, codec, isolated, true));
        Assert.Equal(items, fromFile);
        Assert.Equal(items, fromIsolated);
        // The saved bytes must not contain the plain UTF-16 text.
        Assert.DoesNotContain(Encoding.Unicode.GetString(Encoding.Unicode.GetBytes("first secret")), Encoding.Unicode.GetString(File.ReadAllBytes(file)));
    }

    [Fact]
    public void TextListCodecRoundTripsAndDropsEmptyItems()
    {
        byte[] buffer;
        int bytes;
        Assert.True(codec.TryEncodeToBytes(new List<string> { "x", "", "y" }, out buffer, out bytes));
        List<string> decoded = new List<string> { "old" };
        // Decoding replaces "old" rather than adding to it, and the empty item is not kept.
        Assert.True(codec.TryDecodeBytes(decoded, buffer, bytes));
        Assert.Equal(new[] { "x", "y" }, decoded);
    }

    [Fact]
    public void ErrorPaths()
    {
        string bad = "a" + codec.Separator() + "b";
        string joined;
        byte[] buffer;
        int bytes;
        Assert.False(codec.TryJoinItems(new List<string> { bad }, out joined));
        Assert.False(codec.TryEncodeToBytes(new List<string> { bad }, out buffer, out bytes));
        // A failed encode sets the byte count to zero.
        Assert.Equal(0, bytes);

        string corrupt = Path.Combine(dir, "corrupt.dat");
        File.WriteAllBytes(corrupt, new byte[] { 1, 2, 3, 4 });
        Assert.False(new ProtectedFileStore<string>().TryLoadCollection(new List<string>(), codec, corrupt, false));
        // The store rejects these four bytes, yet Load returns true and deletes the file.
        Assert.True(new LockedStringList(corrupt).Load());
        Assert.False(File.Exists(corrupt));

        // A missing file throws, unlike a corrupt one.
        Assert.Throws<FileNotFoundException>(() => new LockedStringList(Path.Combine(dir, "missing.dat")).Load());
        Assert.False(new LockedStringList("").Load());
        Assert.False(new LockedStringList("").Save());
        // An empty path and a count of -1 are rejected with false, not an exception.
        Assert.False(new ProtectedFileStore<string>().TrySaveFile(new byte[] { 1 }, -1, "", false));
    }
}
