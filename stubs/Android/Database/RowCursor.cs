// Stands in for the cursor a content provider returns (android.database.MatrixCursor): a copy of
// the matching rows with the projected columns, as text.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    class RowCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;

        internal RowCursor(string[] columns, List<string[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public int Count => rows.Count;

        public bool MoveToFirst()
        {
            position = 0;
            return position < rows.Count;
        }

        public bool MoveToNext()
        {
            position++;
            return position < rows.Count;
        }

        public int GetColumnIndex(string columnName)
        {
            return Array.IndexOf(columns, columnName);
        }

        public string GetString(int columnIndex)
        {
            return rows[position][columnIndex];
        }

        public void Close()
        {
            rows.Clear();
        }
    }
}
