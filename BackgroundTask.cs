/*
 * Runs a subclass's Run method on its own worker thread. The start flag and its lock are static,
 * so across all subclasses at most one instance is marked started at a time. StartThread sets the
 * flag and launches the thread under the lock. Run is expected to poll stopRequested, which
 * StopThread sets before waiting on Join and then clearing the flag. If starting throws, the flag
 * is reset so a later Start can try again.
 */
using System;
using System.Threading;

internal abstract class BackgroundTask
{
    /// <summary>
    /// Static, so it is shared by every BackgroundTask subclass and instance rather than kept per
    /// object.
    /// </summary>
    private static volatile bool isStarted = false;
    private static object startLock = new Object();

    /// <summary>
    /// Volatile so the worker thread sees, without a lock, the write StopThread makes from another
    /// thread.
    /// </summary>
    protected volatile bool stopRequested;
    private Thread workerThread;

    /// <summary>
    /// Leaves the shared isStarted alone, since another instance's thread may be running.
    /// </summary>
    public BackgroundTask()
    {
        this.stopRequested = false;
    }

    /******************************/
    /* virtual methods            */
    /******************************/

    public virtual Boolean Start()
    {
        return StartThread(true, StringDecoder.Decode(""));
    }

    public virtual Boolean StartThread(Boolean bGoBackground, string threadName)
    {
        Boolean bResult = false;

        try
        {
            lock (startLock)
            {
                // While any instance is started, a further call returns false and leaves the
                // running thread alone.
                if (!isStarted)
                {
                    isStarted = true;
                    stopRequested = false;
                    workerThread = new Thread(new ThreadStart(Run));
                    workerThread.IsBackground = bGoBackground;
                    workerThread.Name = threadName;
                    // If Start throws, isStarted stays true until one of the catch blocks below
                    // calls init.
                    workerThread.Start();
                    bResult = true;
                }
            }
        }
        catch (ArgumentNullException)
        {
            bResult = false;
            init();
        }
        catch (ThreadStateException)
        {
            bResult = false;
            init();
        }
        catch (InvalidOperationException)
        {
            bResult = false;
            init();
        }
        catch (System.Security.SecurityException)
        {
            bResult = false;
            init();
        }

        return bResult;
    }

    public virtual Boolean ThreadIsRunning
    {
        get
        {
            // Read once into a local, so a concurrent StopThread setting the field to null cannot
            // land between the null check and IsAlive.
            Thread t = workerThread;
            return (t != null && t.IsAlive);
        }
    }

    public virtual void Stop(Boolean bAbortThread)
    {
        // Waits up to 30000 milliseconds, that is 30 seconds, for Run to return.
        StopThread(bAbortThread, 30000);
    }

    public virtual void StopThread(Boolean bAbortThread, int timeout)
    {
        try
        {
            if (ThreadIsRunning)
            {
                stopRequested = true;
                // Join returns at the timeout even if Run has not finished, so the thread may
                // still be alive afterwards.
                workerThread.Join(timeout);
            }
            if (workerThread != null)
            {
                lock (startLock)
                {
                    // Cleared whether or not Join returned before the timeout, and also when Run
                    // had already returned on its own. An ended thread is let go, so a later Stop
                    // of this instance cannot clear another task's start.
                    isStarted = false;
                    if (!workerThread.IsAlive)
                    {
                        workerThread = null;
                    }
                }
            }
        }
        catch (ArgumentOutOfRangeException)
        {
        }
        catch (ThreadStateException)
        {
        }
    }

    /******************************/
    /* abstract methods           */
    /******************************/

    protected abstract void Run();

    /******************************/
    /* private methods            */
    /******************************/

    private void init()
    {
        // Reached only from StartThread's catch blocks, so a failed start does not leave the
        // shared flag set.
        isStarted = false;
        stopRequested = false;
    }
}
