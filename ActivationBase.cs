using System;
using System.ComponentModel;

/// <summary>
/// Holds the activation flag and asks the licence server whether this machine is activated.
/// </summary>
abstract class ActivationBase
{
    /// <summary>
    /// Called when the activation check is refused.
    /// </summary>
    public delegate void ActivationCallback();

    protected Boolean Activated { get; set; }

    protected LicenseValidator Validator { get; set; }

    /// <summary>
    /// True only when the licence server accepts this machine. Otherwise, or without a validator,
    /// the callback runs and the result is false.
    /// </summary>
    public Boolean RunActivationCheck(ActivationCallback callback)
    {
        if (this.Validator != null && this.Validator.IsAccepted(MachineIdentity.GetMachineId()))
        {
            return true;
        }
        callback();
        return false;
    }

    /// <summary>
    /// Reports completed out of total, as a percentage, on the worker. The two flags that its caller
    /// passes change nothing here.
    /// </summary>
    protected void WritePercentComplete(int completed, Boolean completedFlag, int total, Boolean totalFlag, BackgroundWorker worker)
    {
        int percent = (total > 0) ? Math.Min(100, completed * 100 / total) : 0;
        worker.ReportProgress(percent);
    }
}
