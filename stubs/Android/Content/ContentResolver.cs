// Stands in for android.content.ContentResolver talking to the phone's calendar provider: three
// in-memory tables (calendars with one visible primary calendar of the phone's account, events,
// reminders), shared by every context as on a device. Selections are "column = value" terms
// (value a literal or ?) joined by AND; deleting an event deletes its reminders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal const string Authority = "com.android.calendar";

        static readonly object Gate = new object();
        static readonly Dictionary<string, List<Dictionary<string, object>>> Tables = new Dictionary<string, List<Dictionary<string, object>>>
        {
            ["calendars"] = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object>
                {
                    ["_id"] = 1L, ["calendar_displayName"] = "Phone", ["account_name"] = "owner@phone",
                    ["visible"] = 1, ["isPrimary"] = 1,
                },
            },
            ["events"] = new List<Dictionary<string, object>>(),
            ["reminders"] = new List<Dictionary<string, object>>(),
        };
        static long lastId = 1;

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            lock (Gate)
            {
                var table = TableOf(url);
                var row = new Dictionary<string, object>(values.Values) { ["_id"] = ++lastId };
                Tables[table].Add(row);
                return Android.Net.Uri.Parse("content://" + Authority + "/" + table + "/" + row["_id"]);
            }
        }

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            lock (Gate)
            {
                var table = TableOf(url);
                var gone = Tables[table].Where(Matcher(where, selectionArgs)).ToList();
                Tables[table].RemoveAll(gone.Contains);
                if (table == "events")
                {
                    Tables["reminders"].RemoveAll(r => gone.Any(e => Text(e["_id"]) == Text(r.GetValueOrDefault("event_id"))));
                }
                return gone.Count;
            }
        }

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            lock (Gate)
            {
                IEnumerable<Dictionary<string, object>> rows = Tables[TableOf(uri)].Where(Matcher(selection, selectionArgs));
                if (!string.IsNullOrWhiteSpace(sortOrder))
                {
                    var order = sortOrder.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // Only the first sort column and an optional DESC are read, and values sort as
                    // text padded to 20 characters, where Android's provider applies a full SQL
                    // ORDER BY.
                    Func<Dictionary<string, object>, string> key = r => Text(r.GetValueOrDefault(order[0])).PadLeft(20);
                    rows = order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase) ? rows.OrderByDescending(key) : rows.OrderBy(key);
                }
                var columns = projection ?? Tables[TableOf(uri)].SelectMany(r => r.Keys).Distinct().ToArray();
                var data = rows.Select(r => columns.Select(c => Text(r.GetValueOrDefault(c))).ToArray()).ToList();
                return new Android.Database.RowCursor(columns, data);
            }
        }

        static string TableOf(Android.Net.Uri uri)
        {
            var parts = uri.ToString().Split('/');
            if (parts.Length < 4 || parts[2] != Authority || !Tables.ContainsKey(parts[3]))
            {
                throw new ArgumentException("Unknown URL " + uri);
            }
            return parts[3];
        }

        /// <summary>
        /// Selections here accept only column = value terms joined by AND, compared as invariant
        /// text. Android's calendar provider accepts any SQL WHERE clause, which this stub rejects
        /// with ArgumentException.
        /// </summary>
        static Func<Dictionary<string, object>, bool> Matcher(string selection, string[] args)
        {
            if (string.IsNullOrWhiteSpace(selection))
            {
                return row => true;
            }
            var next = 0;
            var terms = selection.Split(new[] { " AND ", " and " }, StringSplitOptions.None).Select(term =>
            {
                var sides = term.Split('=');
                if (sides.Length != 2)
                {
                    throw new ArgumentException("Unsupported selection " + selection);
                }
                var value = sides[1].Trim();
                return (Column: sides[0].Trim(), Value: value == "?" ? args[next++] : value.Trim('\''));
            }).ToList();
            return row => terms.All(t => Text(row.GetValueOrDefault(t.Column)) == t.Value);
        }

        static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
