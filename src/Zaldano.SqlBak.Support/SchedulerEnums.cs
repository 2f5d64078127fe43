namespace Zaldano.SqlBak.Support
{
    /// <summary>
    /// How often a task runs; the names are written into the configuration string.
    /// </summary>
    public enum Frequency
    {
        Manual,
        Daily,
        Weekly
    }

    /// <summary>
    /// Once a day, or repeatedly between a start and an end time.
    /// </summary>
    public enum IntervalType
    {
        Once,
        Interval
    }

    /// <summary>
    /// The values of the interval combo box.
    /// </summary>
    public enum IntervalUnit
    {
        Hours = 0,
        Minutes = 1
    }

    /// <summary>
    /// Weekday numbers as written into the configuration string; they match DayOfWeek.
    /// </summary>
    public enum Days
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5
    }
}
