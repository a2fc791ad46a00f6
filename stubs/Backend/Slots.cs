// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// the slot rules that the calendar page, GetAvailableTimeSlots and insertnew share.
// A day is open from today up to the horizon when it is not a weekend day nor a vacation of the site;
// its slots run from the opening hour every SlotMinutes while a whole slot fits before closing;
// a slot is free when it starts after now (server's local clock) and fewer than the site's capacity of
// non-cancelled appointments of that site and type hold it.
using System.Globalization;

namespace QuavoDor.Backend
{
    internal static class Slots
    {
        public static DateOnly Today => DateOnly.FromDateTime(DateTime.Now);

        public static bool IsVacation(Site site, DateOnly day) =>
            site.Vacations.Any(v => v.Length == 5
                ? v == day.ToString("MM-dd", CultureInfo.InvariantCulture)
                : v == day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

        public static bool IsOpenDay(Store store, Site site, DateOnly day, bool ignoreHorizon = false) =>
            (ignoreHorizon || (day >= Today && day <= Today.AddDays(store.Data.Settings.HorizonDays)))
            && !store.Data.WeekendDays.Any(w => w.Index == (int)day.DayOfWeek)
            && !IsVacation(site, day);

        /// <summary>Every slot start of an open day, free or not.</summary>
        public static IEnumerable<DateTime> Starts(Store store, Site site, DateOnly day)
        {
            if (!IsOpenDay(store, site, day)) yield break;
            var opens = TimeOnly.Parse(site.Opens, CultureInfo.InvariantCulture);
            var closes = TimeOnly.Parse(site.Closes, CultureInfo.InvariantCulture);
            var step = TimeSpan.FromMinutes(Math.Max(5, site.SlotMinutes));
            for (var t = day.ToDateTime(opens); t + step <= day.ToDateTime(closes); t += step)
                yield return t;
        }

        /// <summary>Non-cancelled appointments of that site and type at that start (caller holds the store's lock).</summary>
        public static int Held(Store store, int siteId, int typeId, DateTime start) =>
            store.Appointments.Count(a => a.BusinessUnitID == siteId && a.AppointmentTypeID == typeId
                && a.AppointmentDateTime == start && a.StatusID != Store.Cancelled);

        /// <summary>The free slot starts of one day with the places left in each (caller holds the store's lock).</summary>
        public static List<(DateTime Start, int Left)> Free(Store store, Site site, int typeId, DateOnly day)
        {
            var now = DateTime.Now;
            return Starts(store, site, day)
                .Where(t => t > now)
                .Select(t => (t, site.Capacity - Held(store, site.ID, typeId, t)))
                .Where(x => x.Item2 > 0)
                .ToList();
        }

        /// <summary>The days from 'from' (not before today) to the horizon, each with its free slots.</summary>
        public static List<(DateOnly Day, List<(DateTime Start, int Left)> Slots)> FreeFrom(Store store, Site site, int typeId, DateOnly from)
        {
            var result = new List<(DateOnly, List<(DateTime, int)>)>();
            var last = Today.AddDays(store.Data.Settings.HorizonDays);
            for (var day = from < Today ? Today : from; day <= last; day = day.AddDays(1))
            {
                var free = Free(store, site, typeId, day);
                if (free.Count > 0) result.Add((day, free));
            }
            return result;
        }

        /// <summary>
        /// A date as the app writes it: ISO, month-first invariant (the calendar URL), or the device culture's
        /// default DateTime text (GetAvailableTimeSlots: en-US month-first, ar-EG day-first — told apart by lang).
        /// </summary>
        public static bool TryParseDate(string text, int lang, out DateTime date)
        {
            date = default;
            if (string.IsNullOrWhiteSpace(text)) return false;
            // Direction marks that ICU puts in Arabic patterns; Arabic-Indic digits to ASCII.
            var clean = new string(text.Where(c => c != '\u200F' && c != '\u200E' && c != '\u061C')
                .Select(c => c >= '\u0660' && c <= '\u0669' ? (char)('0' + c - '\u0660')
                    : c >= '\u06F0' && c <= '\u06F9' ? (char)('0' + c - '\u06F0') : c).ToArray()).Trim();
            string[] iso = { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm" };
            if (DateTime.TryParseExact(clean, iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return true;
            var monthFirst = CultureInfo.GetCultureInfo("en-US");
            CultureInfo dayFirst;
            try { dayFirst = CultureInfo.GetCultureInfo("ar-EG"); } catch (CultureNotFoundException) { dayFirst = CultureInfo.GetCultureInfo("en-GB"); }
            var order = lang == 2 ? new[] { dayFirst, monthFirst } : new[] { monthFirst, dayFirst };
            foreach (var culture in order)
                if (DateTime.TryParse(clean, culture, DateTimeStyles.AllowWhiteSpaces, out date)) return true;
            return false;
        }
    }
}
