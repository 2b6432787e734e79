/*
 * Keeps a grid of strings that, unlike the float grid, can size itself from the first file it
 * loads and can grow, either by appending rows read from a file or by putting another grid's rows
 * in front of its own. Counts of -1 mark a grid with no size yet; ArrayLoad then takes the row
 * count from the file's non-empty lines and the column count from the tab fields of its first
 * line. Files use the same one-row-per-line, tab-separated format that ArraySave writes.
 */
using UnityEngine;
using System.IO;

public class Array2DString_Manager
{
    public string[,] cellData;

    public int iRowCount;
    public int iColumnCount;

    /*Methods*/

    public Array2DString_Manager(int iRows = -1, int iColumns = -1)
    {
        this.iRowCount = iRows;
        this.iColumnCount = iColumns;

        // Only zero or more rows with at least one column are allocated; otherwise cellData stays
        // null and the counts keep the passed values, which ArrayLoad reads as unsized when both
        // are negative.
        if (iRows >= 0 && iColumns > 0)
        {
            this.Init(iRows, iColumns);
        }
    }

    //初始化大小
    public void Init(int iRows, int iColumns)
    {
        this.iRowCount = iRows;
        this.iColumnCount = iColumns;
        this.cellData = new string[this.iRowCount, this.iColumnCount];
    }

    //取文本
    public string GetCell(int iRow, int iColoumn)
    {
        return this.cellData[iRow, iColoumn];
    }

    //给格子赋值文本
    public int SetCell(int iRow, int iColoumn, string strValue)
    {
        this.cellData[iRow, iColoumn] = strValue;

        return 1;
    }

    //拷贝值
    public void Copy(Array2DString_Manager srcArray)
    {
        // srcArray must be at least as large as this grid in both dimensions, or GetCell throws.
        for (int i = 0; i < this.iRowCount; i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                this.cellData[i, j] = srcArray.GetCell(i, j);
            }
        }
    }

    //拷贝值，从第几行开始
    public void Copy(string[,] srcArray, int iStartRow)
    {
        // Copies every row of srcArray into rows iStartRow onward, but only this grid's column
        // count, so srcArray needs at least iColumnCount columns and this grid enough rows to hold
        // them.
        for (int i = 0; i < srcArray.GetLength(0); i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                this.cellData[i + iStartRow, j] = srcArray[i, j];
            }
        }
    }

    //拼接
    public void Concat(Array2DString_Manager srcArray)
    {
        // The result holds srcArray's rows first and this grid's old rows after them; e.g. 2 old
        // rows plus 3 source rows gives 5 rows, with the old ones at 3 and 4. srcArray needs at
        // least as many columns as this grid.
        string[,] tmpData = this.cellData;
        this.iRowCount = this.iRowCount + srcArray.iRowCount;
        this.cellData = new string[this.iRowCount, this.iColumnCount];

        this.Copy(srcArray.cellData, 0);
        this.Copy(tmpData, srcArray.iRowCount);
    }

    //判是否相同
    public int IsEqual(Array2DString_Manager srcArray)
    {
        // Returns 1 when every cell within this grid's size matches and 0 at the first difference;
        // string != compares contents, and two null cells count as equal.
        for (int i = 0; i < this.iRowCount; i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                if (this.cellData[i, j] != srcArray.GetCell(i, j))
                {
                    return 0;
                }
            }
        }
        return 1;
    }

    //整体赋值
    public void Memset(string strValue)
    {
        for (int i = 0; i < this.iRowCount; i++)
        {
            for (int j = 0; j < this.iColumnCount; j++)
            {
                this.cellData[i, j] = strValue;
            }
        }
    }

    //清空
    public void Clear()
    {
        // Keeps the column count and drops to zero rows, so a later ArrayLoad treats the grid as
        // sized rather than unsized.
        if (this.iColumnCount > 0)
        {
            this.Init(0, this.iColumnCount);
        }
    }

    //读取文件中的数据给中间变量
    public bool ArrayLoad(string path, bool Append = false, int FirstColumn = 0)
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

        int i;
        string[] arrayString;
        int iBegin;

        // Unsized grids are created to fit the file whether or not Append is set. A sized grid
        // with Append grows by the file's non-empty line count and keeps its old rows at the top,
        // with new rows written from iBegin. A sized grid without Append overwrites from row 0 and
        // drops file rows beyond its size.
        if (Append)
        {
            // Counts as unsized only when both counts are negative; a grid with just one negative
            // count takes the other branch.
            if (this.iRowCount < 0 && this.iColumnCount < 0)
            {
                iBegin = 0;

                // The column count comes from the file's first line only, and later lines with
                // more fields are cut to it.
                arrayString = lineArray[0].Split('\t');

                iReadColumns = arrayString.Length;

                this.Init(iReadRows, iReadColumns);
            }
            else
            {
                //开始索引
                iBegin = this.iRowCount;

                string[,] tmpData = this.cellData;
                this.iRowCount = this.iRowCount + iReadRows;
                this.cellData = new string[this.iRowCount, this.iColumnCount];

                // Old rows return to rows 0 onward, and the rows read from the file follow at the
                // old row count.
                this.Copy(tmpData, 0);
            }
        }
        else
        {
            if (this.iRowCount < 0 && this.iColumnCount < 0)
            {
                iBegin = 0;

                arrayString = lineArray[0].Split('\t');

                iReadColumns = arrayString.Length;

                this.Init(iReadRows, iReadColumns);
            }
            else
            {
                //开始索引
                iBegin = 0;

                //检查行是否超过可读行数
                if (iReadRows > this.iRowCount)
                {
                    iReadRows = this.iRowCount;
                }
            }
        }

        for (iCurIdx = 0; iCurIdx < lineArray.Length; iCurIdx++)
        {
            lineArray[iCurIdx] = lineArray[iCurIdx].Trim('\r');
        }

        //读取每行的内容
        for (iCurIdx = 0; iCurIdx < iReadRows; iCurIdx++)
        {
            arrayString = lineArray[iCurIdx].Split('\t');

            iReadColumns = arrayString.Length;

            //检查列是否超过可读列数
            if (iReadColumns > this.iColumnCount)
            {
                iReadColumns = this.iColumnCount;
            }

            for (i = 0; i < iReadColumns; i++)
            {
                // An empty field or one containing a null character stops the load with false;
                // rows already read keep their values, and in Append mode the grid has already
                // grown.
                if (!string.IsNullOrEmpty(arrayString[i]) && !arrayString[i].Contains("\0"))
                {
                    this.cellData[iCurIdx + iBegin, i] = arrayString[i];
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
                // A null cell is written as an empty field, and ArrayLoad rejects empty fields
                // when it reads the file back.
                strColumns += string.Format("{0}", this.cellData[iRow, iColumn]);

                if (iColumn + 1 < this.iColumnCount)
                {
                    strColumns += '\t';//制表符分隔
                }
            }

            // 写入行
            streamWriter.WriteLine(strColumns);
        }

        // Closing flushes the lines; Append chooses between replacing the file and adding after
        // its content.
        streamWriter.Close();

        return 1;
    }
}
