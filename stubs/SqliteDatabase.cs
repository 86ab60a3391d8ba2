// Replacement of the small SQLite wrapper src/ calls (SqliteDatabase, DataTable): only the called
// members, handing the work on to Microsoft.Data.Sqlite.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

/// <summary>
/// Runs SQL on a Microsoft.Data.Sqlite connection made by Open; ExecuteQuery copies each result row
/// into a DataTable keyed by column name, and provider errors are rethrown as the global
/// SqliteException with only their message.
/// </summary>
public class SqliteDatabase
{
    private SqliteConnection connection;

    public void Open(string path)
    {
        connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
        connection.Open();
    }

    public void Close()
    {
        connection.Close();
    }

    // The result's columns and rows; an update or insert gives an empty table.
    public DataTable ExecuteQuery(string query)
    {
        DataTable table = new DataTable();
        try
        {
            using (SqliteCommand command = new SqliteCommand(query, connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.AddRow(values);
                }
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException ex)
        {
            throw new global::SqliteException(ex.Message);
        }
        return table;
    }

    public void ExecuteNonQuery(string query)
    {
        try
        {
            using (SqliteCommand command = new SqliteCommand(query, connection)) command.ExecuteNonQuery();
        }
        catch (Microsoft.Data.Sqlite.SqliteException ex)
        {
            throw new global::SqliteException(ex.Message);
        }
    }
}

public class DataTable
{
    public List<string> Columns { get; } = new List<string>();
    // Each row is indexed by column name.
    public List<Dictionary<string, object>> Rows { get; } = new List<Dictionary<string, object>>();

    public void AddRow(object[] values)
    {
        Dictionary<string, object> row = new Dictionary<string, object>();
        for (int i = 0; i < Columns.Count; i++) row[Columns[i]] = values[i];
        Rows.Add(row);
    }
}
