/*
 * Wraps a Mono SQLite connection with helpers that build SQL text to create, fill, update, delete
 * and read tables. OpenDB must be called first: it opens the connection and creates the single
 * shared command that ExecuteNonQuery reuses. Each reading helper gets a fresh command and either
 * returns its data reader or closes it. Values pass through CheckValue, while table names, column
 * names and where clauses are inserted as given.
 */
using Mono.Data.Sqlite;
using System;
using System.Data;
using UnityEngine;

public class SQLHelper
{
    private SqliteConnection dbConnection;
    /// <summary>
    /// Created once in OpenDB and reused; ExecuteNonQuery replaces its text on every call.
    /// </summary>
    private IDbCommand dbCommandExec;

    public SQLHelper()
    {
    }

    /// <summary>
    /// Renders a value as an SQL literal: null becomes null, and a string is quoted with each inner
    /// ' doubled, so it's becomes 'it''s'. Anything else is formatted in invariant culture, so 26.5
    /// stays 26.5 even where the local decimal separator is a comma.
    /// </summary>
    private string CheckValue(object v)
    {
        if (v == null)
        {
            return "null";
        }
        if (v.GetType() == typeof(string))
        {
            return "'" + v.ToString().Replace("'", "''") + "'";
        }
        else
        {
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public void OpenDB(string dbPath)
    {
        dbConnection = new SqliteConnection("Data Source=" + dbPath + ";Version=3;New=True;Compress=True;");
        dbConnection.Open();

        string query = "PRAGMA journal_mode = OFF";
        dbCommandExec = dbConnection.CreateCommand();
        ExecuteNonQuery(query);
    }

    /// <summary>
    /// Close database after all command finished
    /// </summary>
    public void CloseDB()
    {
        if (dbConnection != null)
        {
            dbConnection.Close();
        }
    }

    /// <summary>
    /// Query("select aa,bb from db.table where cc=dd");
    /// </summary>
    /// <param name="query">SQL</param>
    /// <returns></returns>
    public IDataReader Query(string query)
    {
        // The caller owns the returned reader and must close it.
        IDbCommand dbcmd = dbConnection.CreateCommand();
        dbcmd.CommandText = query;
        return dbcmd.ExecuteReader();
    }

    public int ExecuteNonQuery(string query)
    {
        dbCommandExec.CommandText = query;
        return dbCommandExec.ExecuteNonQuery();
    }

    /// <summary>
    /// CreateTable("myTable1",new string[]{"age", "name", "weight"},new string[]{"INTEGER","VARCHAR(16)","FLOAT"});
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="fieldsName"></param>
    /// <param name="fieldsType"></param>
    public void CreateTable(string tableName, string[] fieldsName, string[] fieldsType)
    {
        // Mismatched or empty arrays make it return without creating anything and without
        // reporting it.
        if (fieldsName.Length != fieldsType.Length || fieldsName.Length <= 0 || fieldsType.Length <= 0)
        {
            return;
        }
        string query = "create table if not exists " + tableName + "(";
        query += fieldsName[0] + " " + fieldsType[0];
        for (int i = 1; i < fieldsName.Length; i++)
        {
            query += "," + fieldsName[i] + " " + fieldsType[i];
        }
        query += ")";
        // Run through Query, so the returned reader is closed right away.
        Query(query).Close();
    }

    /// <summary>
    /// DropTable("myTable")
    /// </summary>
    /// <param name="tableName"></param>
    public void DropTable(string tableName)
    {
        string query = "drop table if exists " + tableName;
        Query(query).Close();
    }

    /// <summary>
    /// Insert("MyTable",2,"xiaoming",26.5);
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    public int Insert(string tableName, params object[] values)
    {
        // Values are positional and must match the table's column order and count. A string[]
        // passed alone fills the whole params array.
        string query = "insert into " + tableName + " values(";
        if (values.Length >= 1) 
        {
            query += CheckValue(values[0]);
        }
        for (int i = 1; i < values.Length; i++)
        {
            query += ", " + CheckValue(values[i]);
        }
        query += ")";
        return ExecuteNonQuery(query);
    }

    /// <summary>
    /// UPDATE MyTable SET Value = 1 WHERE ID = 1
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="fieldsName"></param>
    /// <param name="fieldsValue"></param>
    /// <param name="whereKey"></param>
    /// <param name="whereValue"></param>
    /// <returns></returns>
    public int Update(string tableName, string[] fieldsName, string[] fieldsValue, string whereKey, string whereValue)
    {
        // Each fieldsName[i] pairs with fieldsValue[i], so fieldsValue needs at least as many
        // entries. The where value also goes through CheckValue, so a string ID is quoted and
        // compared as text.
        string query = "UPDATE " + tableName + " SET " + fieldsName[0] + " = " + CheckValue(fieldsValue[0]);
        for (int i = 1; i < fieldsName.Length; i++)
        {
            query += ", " + fieldsName[i] + " =" + CheckValue(fieldsValue[i]);
        }
        query += " WHERE " + whereKey + " = " + CheckValue(whereValue) + " ";
        return ExecuteNonQuery(query);
    }

    /// <summary>
    /// Delete("myTable",new string[]{"name"},new string[]{"Tom"});
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="whereKeys"></param>
    /// <param name="whereValues"></param>
    /// <returns></returns>
    public int Delete(string tableName, string[] whereKeys, string[] whereValues)
    {
        // Key/value pairs are joined with OR, so a row matching any one pair is deleted.
        string query = "delete from " + tableName + " where " + whereKeys[0] + " = " + CheckValue(whereValues[0]);
        for (int i = 1; i < whereKeys.Length; i++)
        {
            query += " or " + whereKeys[i] + " = " + CheckValue(whereValues[i]);
        }
        return ExecuteNonQuery(query);
    }

    public int ClearTable(string tableName)
    {
        string query = "delete from " + tableName;
        return ExecuteNonQuery(query);
    }

    public bool IsTableEmpty(string tableName)
    {
        // Empty means a count of zero rows.
        if (RowsOfTable(tableName) > 0)
        {
            return false;
        }
        return true;
    }

    public int RowsOfTable(string tableName)
    {
        string query = "select count(*) from " + tableName;
        IDataReader r = Query(query);
        int rows = int.Parse(r.GetValue(0).ToString());
        r.Close();
        return rows;
    }

    public int ColsOfTable(string tableName)
    {
        string query = "select * from " + tableName;
        IDataReader reader = Query(query);
        int cols = reader.FieldCount;
        reader.Close();
        return cols;
    }

    /// <summary>
    /// Return a record matching the search
    /// </summary>
    /// <param name="tableName">name of the table to search</param>
    /// <param name="selectWhere">string that accords to SQL rule defining the search condition</param>
    /// <returns>The values of all fields for the 1st row matching the search accordingly</returns>
    public string[] FindRow(string tableName, string selectWhere)
    {
        // Counts the matches first and returns null when there are none.
        string query = "select count(*) from " + tableName + " where " + selectWhere;
        IDataReader r = Query(query);
        int count = int.Parse(r.GetValue(0).ToString());
        r.Close();

        if (count <= 0)
        {
            return null;
        }

        query = "select * from " + tableName + " where " + selectWhere;
        r = Query(query);
        string[] values = new string[r.FieldCount];

        for (int index = 0; index < r.FieldCount; index++)
        {
            values[index] = r.GetValue(index).ToString();
        }
        r.Close();
        return values;
    }

    /// <summary>
	/// Gets the name of the fields
	/// </summary>
	/// <param name="tableName">name of the table</param>
	/// <returns>the names of the fields</returns>
	public string[] FieldsName(string tableName)
    {
        string query = "select * from " + tableName;
        IDataReader reader = Query(query);
        string[] res = new string[reader.FieldCount];
        for (int i = 0; i < reader.FieldCount; i++)
        {
            res[i] = reader.GetName(i);
        }
        reader.Close();
        return res;
    }
    /// <summary>
    /// Read the whole table ordered by id descending
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public IDataReader ReadFullTableByDes(string tableName)
    {
        // Orders by the id column. SQLite compares identifiers case-insensitively, so a column
        // named ID is used as well.
        string query = "select * from " + tableName + " order by id desc";
        return Query(query);
    }

    public IDataReader ReadFullTableByAsc(string tableName)
    {
        string query = "select * from " + tableName + " order by id asc";
        return Query(query);
    }

    public object[,] ReadFullToArray(string tableName)
    {
        // The array is sized from separate row and column counts, then filled in descending id
        // order.
        int rows = RowsOfTable(tableName);
        int cols = ColsOfTable(tableName);
        object[,] table = new object[rows, cols];
        int rowCounter = 0;
        IDataReader reader = ReadFullTableByDes(tableName);
        while (reader.Read())
        {
            for (int i = 0; i < cols; i++)
            {
                table[rowCounter, i] = reader.GetValue(i);
            }
            rowCounter++;
        }
        reader.Close();
        return table;
    }
}
