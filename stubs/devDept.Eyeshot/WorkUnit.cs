// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept: WorkUnit, a piece of work a viewport runs on a BackgroundWorker, or that the caller
// runs at once with DoWork(); and the event argument that hands a finished one back.
using System.ComponentModel;

namespace devDept
{
    public abstract class WorkUnit
    {
        /// <summary>Runs the work now, on the calling thread (no worker, no progress, no cancel).</summary>
        public void DoWork()
        {
            DoWork(null, new DoWorkEventArgs(null));
        }

        /// <summary>The work; a worker may be null (see DoWork()).</summary>
        public abstract void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs);

        /// <summary>Reports value of total as a percentage (and the text, when reportText) to the worker, if any.</summary>
        protected void UpdateProgress(int value, int total, string text, BackgroundWorker worker, bool reportText = true)
        {
            if (worker == null || !worker.WorkerReportsProgress)
                return;
            int percent = total <= 0 ? 100 : (int)Math.Clamp(100L * value / total, 0, 100);
            worker.ReportProgress(percent, reportText ? text : null);
        }

        /// <summary>Reports progress; false when the worker was asked to cancel (the work should stop).</summary>
        protected bool UpdateProgressAndCheckCancelled(int value, int total, string text, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            UpdateProgress(value, total, text, worker);
            return !Cancelled(worker, doWorkEventArgs);
        }

        /// <summary>True when the worker was asked to cancel; then marks the event arguments cancelled.</summary>
        protected bool Cancelled(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            if (worker == null || !worker.CancellationPending)
                return false;
            if (doWorkEventArgs != null)
                doWorkEventArgs.Cancel = true;
            return true;
        }
    }

    /// <summary>Carries the work unit that completed (or failed).</summary>
    public class WorkUnitEventArgs : EventArgs
    {
        public WorkUnit WorkUnit { get; }

        public WorkUnitEventArgs(WorkUnit workUnit)
        {
            WorkUnit = workUnit;
        }
    }
}
