/*
 * Keeps a grid of floats that callers size with Init, then change cell by cell or all at once,
 * compare or copy against another grid, and load from or save to tab-separated text under
 * GlobalSetting.strSettingPath. ArraySave writes one grid row per line with cells split by tabs,
 * and ArrayLoad reads that same format, so a saved file reads back into a grid of the same size.
 * Init must run before any other method, because every method uses cellData or the counts it sets.
 */
using UnityEngine;
using System.IO;

public class Array2DFloat_Manager {

    /// <summary>
    /// Indexed [row, column]; every loop in the class uses iRowCount and iColumnCount rather than
    /// the array's own lengths.
    /// </summary>
    public float[,] cellData;

    public int iRowCount;
    public int iColumnCount;

    /*Methods*/

    //初始化大小
    public void Init(int iRows, int iColumns)
    {
        this.iRowCount = iRows;
        this.iColumnCount = iColumns;
        this.cellData = new float[this.iRowCount, this.iColumnCount];
    }

    //取格值
    public float GetCell(int iRow, int iColoumn)
    {
        return this.cellData[iRow, iColoumn];
    }

    //给格子赋值
    public int SetCell(int iRow, int iColoumn, float fValue)
    {
        this.cellData[iRow, iColoumn] = fValue;

        // Always 1 when it returns; an index outside the grid throws before reaching here, and
        // AddCell and SubCell follow the same rule.
        return 1;
    }

    public int AddCell(int iRow, int iColoumn, float fValue)
    {
        this.cellData[iRow, iColoumn] += fValue;

        return 1;
    }

    public int SubCell(int iRow, int iColoumn, float fValue)
    {
        this.cellData[iRow, iColoumn] -= fValue;

        return 1;
    }

    //拷贝值
    public void Copy(Array2DFloat_Manager srcArray)
    {
        // Walks this grid's own size, so srcArray must be at least as large in both dimensions or
        // GetCell throws; extra source rows or columns are ignored.
        for (int i = 0; i < this.iRowCount; i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                this.cellData[i, j] = srcArray.GetCell(i, j);
            }
        }
    }
    
    //判是否相同
    public bool IsEqual(Array2DFloat_Manager srcArray)
    {
        // Same size rule as Copy; cells use exact float equality, and the first difference returns
        // false.
        for (int i = 0; i < this.iRowCount; i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                if (this.cellData[i, j] != srcArray.GetCell(i, j))
                {
                    return false;
                }
            }
        }

        return true;
    }

    //整体赋值
    public void Memset(float fValue)
    {
        for (int i = 0; i < this.iRowCount; i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                this.cellData[i, j] = fValue;
            }
        }
    }

    //清空
    public void Clear()
    {
        // Re-sizes to zero rows while keeping the column count, discarding every value; with no
        // columns it does nothing.
        if (this.iColumnCount > 0)
        {
            this.Init(0, this.iColumnCount);
        }
    }

    //读取文件中的数据给中间变量
    public bool ArrayLoad(string path, bool Append, int FirstColumn = 0)
    {
        //取得文件
        string strFullPath = GlobalSetting.strSettingPath + path;

        if (!File.Exists(strFullPath))
        {
            return false;
        }
        StreamReader sr = new StreamReader(strFullPath);
        string content = sr.ReadToEnd();
        sr.Close();

        //取得内容
        string[] lineArray = content.Split('\n');

        int iReadRows = 0;
        int iReadColumns = 0;
        int iCurIdx;

        // Strips the '\r' of Windows line ends and counts non-empty lines; e.g. "1\t2\r\n3\t4\r\n"
        // splits into three lines, the last one empty, giving 2 rows.
        for (iCurIdx = 0; iCurIdx < lineArray.Length; iCurIdx++)
        {
            lineArray[iCurIdx] = lineArray[iCurIdx].Trim('\r');

            //计算有效行数
            if (lineArray[iCurIdx].Length >= 1)
            {
                iReadRows++;
            }
        }

        //是否有内容
        if (iReadRows <= 0)
        {
            return false;
        }

        //检查行是否超过可读行数
        if (iReadRows > this.iRowCount)
        {
            iReadRows = this.iRowCount;
        }

        //读取每行的内容
        for (iCurIdx = 0; iCurIdx < iReadRows; iCurIdx++)
        {
            int i;
            string[] arrayString = lineArray[iCurIdx].Split('\t');

            iReadColumns = arrayString.Length;

            //检查列是否超过可读列数
            if (iReadColumns > this.iColumnCount)
            {
                iReadColumns = this.iColumnCount;
            }

            for (i = 0; i < iReadColumns; i++)
            {
                float fValue;

                // An empty or non-numeric field stops the load with false, and cells written
                // before it keep their new values.
                if (arrayString[i] != null && arrayString[i].Length > 0 && float.TryParse(arrayString[i], out fValue))
                {
                    this.cellData[iCurIdx, i] = fValue;
                }
                else
                {
                    //出错返回
                    return false;
                }
            }
        }

        return true;
    }

    //保存数据到文件
    public int ArraySave(string path, int FirstColumn = 0, int NumberOfColumn = 0, bool Append = false)
    {
        // 创建写入流
        StreamWriter streamWriter = new StreamWriter(GlobalSetting.strSettingPath + path, Append);
        int iRow;
        int iColumn;

        // 取出行
        for (iRow = 0; iRow < this.iRowCount; iRow++)
        {
            string strColumns = string.Empty;

            //取出列，格式化字符串
            for (iColumn = 0; iColumn < this.iColumnCount; iColumn++)
            {
                // Each float is written with the current culture's default formatting, with a tab
                // between cells but none after the last.
                strColumns += string.Format("{0}", this.cellData[iRow, iColumn]);

                if (iColumn + 1 < this.iColumnCount)
                {
                    strColumns += '\t';//制表符分隔
                }
            }

            // 写入行
            streamWriter.WriteLine(strColumns);
        }

        // Closing flushes the lines; with Append false any earlier file content is replaced, with
        // true these rows follow it.
        streamWriter.Close();

        return 1;
    }
}
