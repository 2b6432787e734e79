/*
 * Stores a grid of coin values in an SQLite table, with one TEXT column per value and a TEXT ID
 * per row, through a SQLHelper held in a static field. SqlLoadCoin opens the database, creates and
 * seeds the table when needed, and returns the stored rows as text. SqlSaveCoin and CloseDB reuse
 * that open connection, so SqlLoadCoin must run first.
 */
using UnityEngine;
using System.Data;

public class DRAVALIX_CoinsSave : MonoBehaviour {

    
	void Start () {
	
	}
    public static SQLHelper sqlCoins;

    /// <summary>
    /// UI initial data set by sql database
    /// </summary>
    /// <param name="iRows">Rows of Views</param>
    /// <param name="iColumns">columns of Views</param>
    /// <returns>
    /// if return null, Ui can have a default value
    /// if return string, Ui set by string
    /// </returns>
    public static string SqlLoadCoin(int iRows, int iColumns)
    {
        string strValue = string.Empty;
        int i, j;
        // One extra slot holds the ID column, which comes last in the schema.
        int size = iColumns + 1;
        sqlCoins = new SQLHelper();
        sqlCoins.OpenDB(GlobalSetting.strSettingPath + "DRAVALIX_Coins.db");
        string[] fieldsName = new string[size];
        string[] fieldsType = new string[size];
        for (i = 0; i < iColumns; i++)
        {
            fieldsName[i] = "Col"+i.ToString();
            fieldsType[i] = "TEXT";          
        }
        fieldsName[i] = "ID";
        fieldsType[i] = "TEXT";

        // The table is created only if it is absent, so an existing table keeps its columns even
        // when iColumns has changed.
        sqlCoins.CreateTable("DRAVALIX_Coins", fieldsName, fieldsType);  

        //is create new database?
        if (sqlCoins.IsTableEmpty("DRAVALIX_Coins"))
        {
            Debug.Log("TableEmpty");

            // fieldsType is reused as the row of values. After this loop j equals iColumns, so
            // fieldsType[j] is the ID slot, which gets the row index 0..iRows-1.
            for (j = 0; j < iColumns; j++)
            {
                fieldsType[j] = "0";
            }
            for (i = 0; i < iRows; i++)
            {
                fieldsType[j] = i.ToString();
                sqlCoins.Insert("DRAVALIX_Coins", fieldsType);
            }

            return strValue;
        }

        IDataReader r = sqlCoins.ReadFullTableByAsc("DRAVALIX_Coins");

        int rowCounter = 0;
        if (!r.Read())
        {
            return string.Empty;
        }
        // Columns are joined by "," and rows by "_", and the ID is left out because j stops at
        // size-1. Two rows of two columns read as "0,0_5,3".
        while (true)
        {
            for (j = 0; j < size-1;)
            {
                strValue += r.GetValue(j);
                j++;
                if (j < size-1)
                {
                    strValue += ",";
                }
            }
            rowCounter++;
            if (r.Read())
            {
                strValue += "_";
            }
            else
            {
                break;
            }
        }
        // If there are fewer rows than iRows, the missing rows are inserted as zeros with IDs
        // continuing from the current count, and an empty string is returned.
        if (rowCounter >= iRows)
        {
            return strValue;
        }
        else
        {
            string[] newValue = new string[iColumns + 1];
            for (j = 0; j < iColumns; j++)
            {
                newValue[j] = "0";
            }
            while (rowCounter < iRows)
            {
                newValue[j] = rowCounter.ToString();
                sqlCoins.Insert("DRAVALIX_Coins", newValue);
                rowCounter++;
            }
        }
        return string.Empty;
    }

    public static void SqlSaveCoin(string[] strValue, string strID, int iColumns)
    {
        int i;
        string[] strField = new string[iColumns];
        for (i = 0; i < iColumns; i++)
        {
            strField[i] = "Col" + i.ToString();
        }
        // Writes the first iColumns entries of strValue into Col0 onward, in the row whose ID text
        // equals strID.
        sqlCoins.Update("DRAVALIX_Coins", strField, strValue, "ID", strID);
    }

    public static void CloseDB()
    {
        if (sqlCoins != null)
        {
            sqlCoins.CloseDB();
        }
    }
}
