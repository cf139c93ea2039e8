/*
 * Shows status messages one at a time. Producers on any thread call DisplayStatusMessage, which
 * enqueues under a lock. A BackgroundWorker loop, started by Start, dequeues at most one message
 * per second into GlobalStatus and raises PropertyChanged for bindings. After the last queued
 * message it holds that status four more seconds. While the queue is empty it assigns a blank
 * notification every second. Stop sets a flag that the loop checks, so the loop ends after its
 * current sleep.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Client.Infrastructure.DataModel;
using System.Windows;
using System.Threading;
using System.ComponentModel.Composition;

namespace Client.Shell.Model
{
    public class GlobalStatusManager : INotifyPropertyChanged
    {
        #region Properties

        private StatusEvent _GlobalStatus;

        public StatusEvent GlobalStatus
        {
            get { return _GlobalStatus; }
            // Setting this from the worker loop raises PropertyChanged on the background thread,
            // not the UI thread.
            set { _GlobalStatus = value; this.OnPropertyChanged("GlobalStatus"); }
        }

        /// <summary>
        /// Checked at the top of each pass; it is never reset, so a later Start runs a worker that
        /// exits at once.
        /// </summary>
        bool IsCanceled;

        #endregion // Properties

        #region Members
        Queue<StatusEvent> _StatusQueue = new Queue<StatusEvent>();
        Object thisLock = new Object();
        BackgroundWorker _BgWorker = new BackgroundWorker();

        #endregion // Members

        #region Ctor

        public GlobalStatusManager()
        {
            _BgWorker.WorkerSupportsCancellation = true;
            _BgWorker.WorkerReportsProgress = true;
            this._BgWorker.DoWork += new DoWorkEventHandler(DoDisplay_Status);

            this.IsCanceled = false;
        }

        #endregion // Ctor

        #region Methods

        public void Start()
        {
            // The IsBusy guard makes repeated Start calls have no effect while the loop is
            // running.
            if (!_BgWorker.IsBusy)
            { _BgWorker.RunWorkerAsync(); }
        }

        public void Stop()
        {
            // CancelAsync only sets CancellationPending, which the loop does not read; the
            // IsCanceled flag set below is what stops it.
            if (_BgWorker.WorkerSupportsCancellation)
            { _BgWorker.CancelAsync(); }
            this.IsCanceled = true;
        }

        public void DisplayStatusMessage(StatusEvent msg)
        {
            //Queue up the new message
            lock (thisLock)
            {
                _StatusQueue.Enqueue(msg);
            }

        }

        #endregion // Methods

        #region EventHandler

        private void DoDisplay_Status(object sender, DoWorkEventArgs e)
        {
            while (!this.IsCanceled)
            {
                // Each pass waits a second first; e.g. with three messages queued, they appear at
                // 1 s, 2 s and 3 s, and the third stays until the blank status replaces it at
                // about 8 s.
                Thread.Sleep(1000);
                //is there anything in the queue?
                if (_StatusQueue.Count != 0)
                {
                    StatusEvent obj = null;
                    lock (thisLock)
                    {
                        obj = _StatusQueue.Dequeue();
                    }

                    if (obj != null)
                    { this.GlobalStatus = obj; }

                    //if queue is empty per this iteration, sleep for a bit longer to allow you to read the status
                    if (_StatusQueue.Count == 0) { Thread.Sleep(4000); }
                }
                else
                {
                    // A new blank notification is assigned on every idle pass, so PropertyChanged
                    // fires once a second while nothing is queued.
                    this.GlobalStatus = new StatusEvent();
                    this.GlobalStatus.Message = "";
                    this.GlobalStatus.Type = StatusEventType.StatusNotification;
                }
            }
        }

	#endregion // EventHandler

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
