namespace Zaldano.Core.Scheduler
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// A series of points in time.
    /// </summary>
    public interface IScheduledItem
    {
        /// <summary>
        /// The first time of the series after the given time.
        /// </summary>
        DateTime NextRunTime(DateTime time);
    }

    /// <summary>
    /// A fixed time of day: ("Daily", "9:00 AM"), or a weekday and a time: ("Weekly", "1,9:00 AM"),
    /// the weekday numbered as DayOfWeek (1 is Monday).
    /// </summary>
    public class ScheduledTime : IScheduledItem
    {
        private bool _weekly;
        private DayOfWeek _day;
        private TimeSpan _timeOfDay;

        public ScheduledTime(string timeBase, string offset)
        {
            if (string.Equals(timeBase, "Daily", StringComparison.OrdinalIgnoreCase))
            {
                _timeOfDay = DateTime.Parse(offset).TimeOfDay;
            }
            else if (string.Equals(timeBase, "Weekly", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = offset.Split(',');
                _weekly = true;
                _day = (DayOfWeek)int.Parse(parts[0]);
                _timeOfDay = DateTime.Parse(parts[1]).TimeOfDay;
            }
            else
            {
                throw new ArgumentException("Unknown time base: " + timeBase, "timeBase");
            }
        }

        public DateTime NextRunTime(DateTime time)
        {
            DateTime next = time.Date + _timeOfDay;
            if (_weekly)
                next = next.AddDays(((int)_day - (int)next.DayOfWeek + 7) % 7);
            if (next <= time)
                next = next.AddDays(_weekly ? 7 : 1);
            return next;
        }
    }

    /// <summary>
    /// start, start + interval, start + 2 × interval, …
    /// </summary>
    public class SimpleInterval : IScheduledItem
    {
        private DateTime _start;
        private TimeSpan _interval;

        public SimpleInterval(DateTime start, TimeSpan interval)
        {
            _start = start;
            _interval = interval;
        }

        public DateTime NextRunTime(DateTime time)
        {
            if (time < _start)
                return _start;
            return _start.AddTicks(((time - _start).Ticks / _interval.Ticks + 1) * _interval.Ticks);
        }
    }

    /// <summary>
    /// Keeps the times of an item that fall inside a daily window, from begin to end inclusive.
    /// </summary>
    public class BlockWrapper : IScheduledItem
    {
        private IScheduledItem _item;
        private TimeSpan _begin;
        private TimeSpan _end;

        public BlockWrapper(IScheduledItem item, string timeBase, string begin, string end)
        {
            if (!string.Equals(timeBase, "Daily", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unknown time base: " + timeBase, "timeBase");
            _item = item;
            _begin = DateTime.Parse(begin).TimeOfDay;
            _end = DateTime.Parse(end).TimeOfDay;
        }

        public DateTime NextRunTime(DateTime time)
        {
            DateTime next = _item.NextRunTime(time);
            // Each pass moves either to the window of the same day or to the next day's window.
            for (int i = 0; i < 1000; i++)
            {
                if (next.TimeOfDay < _begin)
                    next = _item.NextRunTime(next.Date.Add(_begin).AddTicks(-1));
                else if (next.TimeOfDay > _end)
                    next = _item.NextRunTime(next.Date.AddDays(1).Add(_begin).AddTicks(-1));
                else
                    return next;
            }
            throw new InvalidOperationException("No time of the schedule falls between its block's begin and end");
        }
    }

    /// <summary>
    /// Calls each job's handler with the tick's time whenever its item comes due, on a pool thread.
    /// </summary>
    public class ScheduleTimer : IDisposable
    {
        private class Job
        {
            public IScheduledItem Item;
            public Delegate Handler;
            public DateTime Next;
        }

        // The longest single wait; the due times are worked out again after it.
        private static readonly TimeSpan MaximumWait = TimeSpan.FromHours(1);

        private readonly object _lock = new object();
        private List<Job> _jobs = new List<Job>();
        private Timer _timer;
        private int _generation;
        private bool _running;

        public void AddJob(IScheduledItem item, Delegate handler)
        {
            lock (_lock)
            {
                Job job = new Job();
                job.Item = item;
                job.Handler = handler;
                job.Next = item.NextRunTime(DateTime.Now);
                _jobs.Add(job);
                if (_running)
                    Arm();
            }
        }

        public void ClearJobs()
        {
            lock (_lock)
            {
                _jobs.Clear();
                if (_running)
                    Arm();
            }
        }

        public void Start()
        {
            lock (_lock)
            {
                _running = true;
                Arm();
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
                Arm();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Replaces the timer by one that fires at the earliest due time; called under _lock.
        /// </summary>
        private void Arm()
        {
            _generation++;
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            if (!_running || _jobs.Count == 0)
                return;

            DateTime first = DateTime.MaxValue;
            foreach (Job job in _jobs)
                if (job.Next < first)
                    first = job.Next;
            TimeSpan wait = first - DateTime.Now;
            if (wait < TimeSpan.Zero)
                wait = TimeSpan.Zero;
            if (wait > MaximumWait)
                wait = MaximumWait;
            _timer = new Timer(Elapsed, _generation, wait, Timeout.InfiniteTimeSpan);
        }

        private void Elapsed(object generation)
        {
            List<KeyValuePair<Delegate, DateTime>> due = new List<KeyValuePair<Delegate, DateTime>>();
            lock (_lock)
            {
                if ((int)generation != _generation)
                    return;
                DateTime now = DateTime.Now;
                foreach (Job job in _jobs)
                {
                    if (job.Next <= now)
                    {
                        due.Add(new KeyValuePair<Delegate, DateTime>(job.Handler, job.Next));
                        job.Next = job.Item.NextRunTime(now);
                    }
                }
                Arm();
            }
            foreach (KeyValuePair<Delegate, DateTime> tick in due)
                ThreadPool.QueueUserWorkItem(state => tick.Key.DynamicInvoke(tick.Value));
        }
    }
}
