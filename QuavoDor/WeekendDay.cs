/*
 * Pairs a day index with its display name.
 */
using System;

namespace QuavoDor
{
    public class WeekendDay
    {
        public int Index { get; set; }
        public string DayName { get; set; }
    }
}
