/*
 * Holds the process-wide list of backup jobs, reached through the lazily created Instance
 * singleton. Add wires each job's property-change and status events to this collection. The status
 * events are re-raised through the collection's own JobSuccess, JobFailure, JobRunning,
 * JobConfigurationChanged and JobSuspended events, while additions, removals and job property
 * changes become ListChanged. Remove undoes that wiring and disposes the job, and Clear and
 * Dispose both go through Remove. ToXml and LoadFromXml move the jobs to and from a Jobs element,
 * and ListChanged is held back during loading and after disposal starts.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections;   
using System.Xml;

#endregion

namespace Zaldano.SqlBak
{
    public class BackupJobCollection : IEnumerable<BackupJob>, IBackupJobEvents, IDisposable
    {
        #region fields and types

        /// <summary>
        /// Signature of ListChanged; RaiseListChangedEvent is its only caller and passes this
        /// collection as the sender.
        /// </summary>
        public delegate void ListChangedEvent(object sender);
        /// <summary>
        /// Backing delegate for ListChanged; it is null while nobody subscribes, which
        /// RaiseListChangedEvent checks before invoking.
        /// </summary>
        ListChangedEvent m_ListChanged;

        /// <summary>
        /// Jobs in insertion order; Remove disposes each job it takes out of this list.
        /// </summary>
        private List<BackupJob> _list = new List<BackupJob>();

        /// <summary>
        /// this flag set fo to true for the entire 
        /// duration of the population of this object
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// Set by Dispose and never reset, so a disposed instance raises no further ListChanged.
        /// </summary>
        private bool _isDisposing = false;

        /// <summary>
        /// Lock guarding the singleton instance
        /// </summary>
        private static object _lock = typeof(BackupJobCollection);

        /// <summary>
        /// Read and written by Instance and DisposeInstance only while holding _lock.
        /// </summary>
        private static volatile BackupJobCollection _singletonJobCollection;

        // store the job related events
        JobSuccessEvent m_JobSuccess;
        JobFailureEvent m_JobFailure;
        JobRunningEvent m_JobRunning;
        JobConfigurationChangedEvent m_ConfigurationChanged;
        JobSuspendedEvent m_JobSuspended;

        #endregion

        #region constructors

        /// <summary>
        /// Private, so the only way to get a collection is through Instance.
        /// </summary>
        private BackupJobCollection()
        {
        }

        #endregion

        #region events

        /// <summary>
        /// Raised when objects are added or removed from 
        /// this collection
        /// </summary>
        public event ListChangedEvent ListChanged
        {
            // Synchronized instance accessors lock on the collection itself, so concurrent
            // subscribe and unsubscribe calls are serialized.
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_ListChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_ListChanged -= value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Passes straight to _list, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public BackupJob this[int index]
        {
            get { return _list[index]; }
            set { _list[index] = value; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Remove all items from this collection
        /// </summary>
        public void Clear()
        {
            // Walks from the end because each Remove shrinks _list; with 3 jobs it removes index
            // 2, then 1, then 0, and no index shifts under the loop.
            for (int i = this.Count - 1; i >= 0; i--)
                this.Remove(this[i]);
        }

        /// <summary>
        /// Invoke this collection's ListChanged event
        /// </summary>
        public void RaiseListChangedEvent()
        {
            // don't raise event while loading or disposing
            if (!this._isLoading && !_isDisposing && this.m_ListChanged != null)
                this.m_ListChanged(this);
        }

        /// <summary>
        /// Add a new item to this collection
        /// </summary>
        /// <param name="item"></param>
        public void Add(BackupJob item)
        {
            // link job events here
            item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BackupJob_PropertyChanged);
            // Each status event is routed to the matching On... handler below, which forwards it
            // to this collection's own subscribers.
            item.JobSuccess += new JobSuccessEvent(this.OnJobSuccess);
            item.JobFailure += new JobFailureEvent(this.OnJobFailure);
            item.JobRunning += new JobRunningEvent(this.OnJobRunning);
            item.JobConfigurationChanged += new JobConfigurationChangedEvent(this.OnJobConfigurationChanged);
            item.JobSuspended += new JobSuspendedEvent(this.OnJobSuspended);

            // The job is wired before it is stored, so it already forwards events by the time
            // ListChanged subscribers see it.
            this._list.Add(item);

            // Suppressed while LoadFromXml is running, so loading adds jobs without any change
            // notifications.
            this.RaiseListChangedEvent();
        }

        /// <summary>
        /// Remove an existing item from the collection
        /// </summary>
        /// <param name="item"></param>
        public bool Remove(BackupJob item)
        {
            // unlink job events here
            item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(BackupJob_PropertyChanged);
            // Delegate removal matches on target and method, so these new delegate instances
            // detach the ones Add attached.
            item.JobSuccess -= new JobSuccessEvent(this.OnJobSuccess);
            item.JobFailure -= new JobFailureEvent(this.OnJobFailure);
            item.JobRunning -= new JobRunningEvent(this.OnJobRunning);
            item.JobConfigurationChanged -= new JobConfigurationChangedEvent(this.OnJobConfigurationChanged);
            item.JobSuspended -= new JobSuspendedEvent(this.OnJobSuspended);
            // Handlers are detached before Dispose, so anything the job raises while disposing no
            // longer reaches this collection.
            item.Dispose();

            // False when the job was not in the list; ListChanged is raised in either case.
            bool result = this._list.Remove(item);

            this.RaiseListChangedEvent();

            return result;
        }

        /// <summary>
        /// Creates the Jobs element in the parent's document without attaching it; the caller
        /// appends the returned node, and an empty collection yields an empty Jobs element.
        /// </summary>
        internal XmlNode ToXml(XmlElement parentElement)
        {
            XmlElement jobsElement = parentElement.OwnerDocument.CreateElement("Jobs");
        
            // Each job serializes itself against the Jobs element, in list order.
            foreach (BackupJob job in this)
                jobsElement.AppendChild(job.ToXml(jobsElement));

            return jobsElement; 
        }

        /// <summary>
        /// Appends to whatever jobs are already present; only child nodes named job, in any letter
        /// case, are read, and others are skipped.
        /// </summary>
        internal void LoadFromXml(XmlNode jobsNode)
        {
            try
            {
                // No ListChanged is raised for the loaded jobs, neither per Add nor once loading
                // finishes.
                this._isLoading = true;

                foreach (XmlNode childNode in jobsNode.ChildNodes)
                    if (childNode.Name.ToLower() == "job")
                        Add(BackupJob.FromXml(childNode));
            }
            finally
            {
                // Reset even when FromXml throws; jobs added before the failing node stay in the
                // collection.
                this._isLoading = false;
            }
        }

        #endregion

        #region job events

        /// <summary>
        /// Any property change on any job is reported to subscribers as a list change.
        /// </summary>
        void BackupJob_PropertyChanged(System.Object sender,
                                       System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaiseListChangedEvent();
        }

        /// <summary>
        /// The forwarding handlers pass the job, not the collection, as sender, and do nothing when
        /// no subscriber is attached.
        /// </summary>
        void OnJobSuspended(BackupJob sender)
        {
            if (this.m_JobSuspended != null)
                this.m_JobSuspended.Invoke(sender);
        }

        void OnJobConfigurationChanged(BackupJob sender)
        {
            if (this.m_ConfigurationChanged != null)
                this.m_ConfigurationChanged.Invoke(sender);
        }

        void OnJobRunning(BackupJob sender)
        {
            if (this.m_JobRunning != null)
                this.m_JobRunning.Invoke(sender);
        }

        /// <summary>
        /// The failure arguments from the job are forwarded unchanged.
        /// </summary>
        void OnJobFailure(BackupJob sender, JobFailedEventArgs e)
        {
            if (this.m_JobFailure != null)
                this.m_JobFailure.Invoke(sender, e);
        }

        void OnJobSuccess(BackupJob sender)
        {
            if (this.m_JobSuccess != null)
                this.m_JobSuccess.Invoke(sender);
        }

        #endregion

        #region IEnumerable<BackupJob> Members

        /// <summary>
        /// Yields from _list directly, so adding or removing jobs inside a foreach makes the List
        /// enumerator throw InvalidOperationException; Clear uses the indexer for that reason.
        /// </summary>
        public IEnumerator<BackupJob> GetEnumerator()
        {
            foreach (BackupJob bj in this._list)
                yield return bj;
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator reuses the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region singleton

        /// <summary>
        /// Creation happens under _lock, so concurrent first calls still produce a single instance.
        /// </summary>
        public static BackupJobCollection Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_singletonJobCollection == null)
                        _singletonJobCollection = new BackupJobCollection();

                    return _singletonJobCollection;
                }
            }
        }

        /// <summary>
        /// Clears the field after disposing, so the next Instance call builds a new, empty
        /// collection.
        /// </summary>
        public static void DisposeInstance()
        {
            lock (_lock)
            {
                if (_singletonJobCollection != null)
                {
                    _singletonJobCollection.Dispose();
                    _singletonJobCollection = null;
                }
            }
        }

        #endregion

        #region public events  

        /// <summary>
        /// Subscribers here hear from every job in the collection, through the forwarding handlers
        /// wired in Add.
        /// </summary>
        public event JobSuccessEvent JobSuccess
        {
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_JobSuccess += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_JobSuccess -= value; }
        }

        public event JobFailureEvent JobFailure
        {
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_JobFailure += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_JobFailure -= value; }
        }

        public event JobRunningEvent JobRunning
        {
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_JobRunning += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_JobRunning -= value; }
        }

        public event JobConfigurationChangedEvent JobConfigurationChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_ConfigurationChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_ConfigurationChanged -= value; }
        }

        public event JobSuspendedEvent JobSuspended
        {
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_JobSuspended += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                  System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_JobSuspended -= value; }
        }
 
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The flag is set first so the removals done by Clear raise no ListChanged; every job ends
        /// up detached and disposed.
        /// </summary>
        public void Dispose()
        {
            this._isDisposing = true;
            this.Clear();
        }

        #endregion
    }
}
