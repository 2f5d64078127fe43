/*
 * Tests the scheduling types: daily and weekly times return the next occurrence strictly after a
 * given moment, an interval inside a daily block is kept to that window, a timer job passes its
 * tick to the handler, and the scheduler control returns its configuration string unchanged.
 */
using System;
using System.Threading;
using Xunit;
using Zaldano.Core.Scheduler;
using Zaldano.SqlBak.Support;

namespace SqlBak.Tests
{
    public class SchedulerTests
    {
        /// <summary>
        /// Midnight base date; the weekly test expects the following Monday five days later.
        /// </summary>
        private static readonly DateTime Wednesday = new DateTime(2026, 12, 16);

        /// <summary>
        /// Uses the current culture's short time pattern, so test strings follow the machine's
        /// culture.
        /// </summary>
        private static string Time(int hour, int minute)
        {
            return new DateTime(2000, 1, 1, hour, minute, 0).ToShortTimeString();
        }

        [Fact]
        public void DailyAndWeeklyTimesComeStrictlyAfter()
        {
            ScheduledTime daily = new ScheduledTime("Daily", Time(9, 0));
            Assert.Equal(Wednesday.AddHours(9), daily.NextRunTime(Wednesday.AddHours(8)));
            // Asking at exactly 9:00 gives the next day's 9:00, so an equal time never counts.
            Assert.Equal(Wednesday.AddDays(1).AddHours(9), daily.NextRunTime(Wednesday.AddHours(9)));

            ScheduledTime monday = new ScheduledTime("Weekly", "1," + Time(9, 0));
            Assert.Equal(new DateTime(2026, 12, 21, 9, 0, 0), monday.NextRunTime(Wednesday));
            Assert.Equal(new DateTime(2026, 12, 28, 9, 0, 0), monday.NextRunTime(new DateTime(2026, 12, 21, 9, 0, 0)));
        }

        [Fact]
        public void IntervalStaysInsideItsDailyBlock()
        {
            BlockWrapper block = new BlockWrapper(new SimpleInterval(Wednesday, TimeSpan.FromMinutes(30)), "Daily", Time(8, 0), Time(10, 0));
            // At 1:00 the block is not open yet, so the result moves to its 8:00 start.
            Assert.Equal(Wednesday.AddHours(8), block.NextRunTime(Wednesday.AddHours(1)));
            // Steps run every 30 minutes from midnight, so 9:50 gives 10:00, which the block's end
            // still admits.
            Assert.Equal(Wednesday.AddHours(10), block.NextRunTime(Wednesday.AddHours(9).AddMinutes(50)));
            Assert.Equal(Wednesday.AddDays(1).AddHours(8), block.NextRunTime(Wednesday.AddHours(10)));
        }

        [Fact]
        public void TimerCallsTheHandlerWithTheTick()
        {
            DateTime tick = DateTime.MinValue;
            ManualResetEvent called = new ManualResetEvent(false);
            using (ScheduleTimer timer = new ScheduleTimer())
            {
                // The handler stores the tick and sets the event that the wait below blocks on,
                // for up to five seconds.
                timer.AddJob(new SimpleInterval(DateTime.Now, TimeSpan.FromMilliseconds(300)), new Action<DateTime>(t => { tick = t; called.Set(); }));
                timer.Start();
                Assert.True(called.WaitOne(TimeSpan.FromSeconds(5)));
            }
            Assert.True(tick > DateTime.Now.AddSeconds(-5) && tick <= DateTime.Now);
        }

        [Theory]
        [InlineData("Daily||Once||{0}")]
        [InlineData("Daily||Interval||120,{0},{1}")]
        [InlineData("Weekly||Once||1,{0}|3,{0}|")]
        public void SchedulerControlGivesBackItsConfiguration(string form)
        {
            // Fills 9:00 as {0} and 17:30 as {1}; the weekly form's trailing separator must also
            // come back exactly.
            string configuration = string.Format(form, Time(9, 0), Time(17, 30));
            using (NortanexScheduler scheduler = new NortanexScheduler())
            {
                scheduler.ConfigurationString = configuration;
                Assert.Equal(configuration, scheduler.ConfigurationString);
                Assert.True(scheduler.IsTaskScheduled);
            }
        }
    }
}
