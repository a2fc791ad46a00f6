// Stands in for android.database.Cursor: rows of a provider query, read column by column.
namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }

        bool MoveToFirst();

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        void Close();
    }
}
