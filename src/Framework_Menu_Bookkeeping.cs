/*
 * Shows a paged table of text rows with a four-item menu: previous page, next page, reset and
 * back. Awake builds four invisible clickable boxes, one per menu row. OnEnable reads the menu
 * captions from the INI config and builds two grids of cell objects, a TextMesh grid and an NGUI
 * label grid, then fills them through SetText. Update takes clicks and arrow keys, moves the
 * highlight and acts on the chosen row. The reset row shows a yes/no panel and hands control to
 * GameReset_Routine, which blocks Update through g_iCanMoveItem until an answer arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Framework_Menu_Bookkeeping : MonoBehaviour
{
    public GameObject g_EntText;
    public GameObject g_EntText2;

    public GameObject BG;
    public UILabel Title;
    public int g_iLinesPerPage = 10; // 每页显示的行数

    public GameObject Menu_entHotBox;
    public GameObject Menu_entPreNextPage;
    public UILabel Menu_entPreNextPage2;
    public GameObject Menu_entResetBack;
    public UILabel Menu_entResetBack2;
    public GameObject Menu_entPageNo;
    public UILabel Menu_entPageNo2;
    public GameObject Menu_entYesNoRoot;

    /// <summary>
    /// Indexed [row, column], where row 0 is the header and rows 1..g_iLinesPerPage are the visible
    /// data lines of the current page; OnEnable allocates it and the back action or a confirmed
    /// reset destroys it.
    /// </summary>
    private GameObject[,] g_CellEnt;
    private GameObject[,] g_CellEnt2;
    /// <summary>
    /// Source table: row 0 is the header and every later row is one data line; the column count
    /// comes from its second dimension, so it must be assigned before the object is enabled.
    /// </summary>
    public string[,] g_strCellText;
    public int g_isReset;           // 0: 不用显示第一列到第三列         1: 显示第一列到第三列
    public float g_fXInterVal;      // 各列的间隔值
    public float g_fYInterVal;      // 各行的间隔值
    public float g_fStartX;          // 顶行第一列的起始X坐标
    public int g_iFontSize;         // 字体大小
    public bool isBookKeeping;      // 是否在帐目清算菜单模式      若不是则是运营查询模式

    private int g_iRows;            // 总行数
    private int g_iColumns;         // 总列数
    private int g_iCurrentRow;      // 当前行
    private int g_iStartRow;        // 起始行
    private int g_iCanMoveItem;     // 0:菜单项不可操作         1:菜单项可以操作
    private int g_iCurPage;     // 当前页数
    private int g_iTotalPage;   // 总页数

    /// <summary>
    /// Comma-separated per-language captions indexed by GlobalSetting.iLanguage; they are loaded
    /// once, on the first enable, and kept for later enables.
    /// </summary>
    private string[] mStrPrePage;
    private string[] mStrResetBack;

    /// <summary>
    /// Bookkeeping-mode captions that replace the page captions, also indexed by language.
    /// </summary>
    private string[] NonResetPoints;
    private string[] NonResetTickets;

    private float fHotBox_H;
    private float fHotBox_T;
    /// <summary>
    /// Positions of the four menu rows (0 previous, 1 next, 2 reset, 3 back); Update moves the
    /// visible hot box to the entry of the selected row.
    /// </summary>
    private Vector3[] v3HotBoxPos;

    void Awake()
    {
        // Default 40 is the reference size: the hot box height below scales by FontSize / 40, so
        // 60 gives 1.5 times the height.
        int FontSize = IniConfig.ReadInt("MENU", "FontSize", 40, GlobalSetting.GetConfigReadOnlyPath());
        Menu_entPreNextPage.GetComponent<TextMesh>().fontSize = FontSize;
        Menu_entResetBack.GetComponent<TextMesh>().fontSize = FontSize;
        Menu_entPageNo.GetComponent<TextMesh>().fontSize = FontSize;

        Menu_entHotBox.transform.localScale = new Vector3(Menu_entHotBox.transform.localScale.x, Menu_entHotBox.transform.localScale.y * FontSize / 40, Menu_entHotBox.transform.localScale.z);
        // Vertical gap between menu rows (H) and offset of the first row below the page caption
        // (T).
        fHotBox_H = IniConfig.ReadFloat("MENU", "HotBox_H", 4.6f, GlobalSetting.GetConfigReadOnlyPath());
        fHotBox_T = IniConfig.ReadFloat("MENU", "HotBox_T", 2.5f, GlobalSetting.GetConfigReadOnlyPath());
        v3HotBoxPos = new Vector3[4];

        for (int i = 0; i < 4; ++i)
        {
            // With the defaults, the four boxes sit at caption y minus 2.5, 7.1, 11.7 and 16.3.
            GameObject clone = GameObject.Instantiate(Menu_entHotBox);
            clone.transform.parent = gameObject.transform;
            v3HotBoxPos[i] = new Vector3(Menu_entHotBox.transform.localPosition.x, Menu_entPreNextPage.transform.position.y - fHotBox_T - i * fHotBox_H, Menu_entHotBox.transform.localPosition.z);
            clone.transform.localPosition = v3HotBoxPos[i];
            clone.AddComponent<BoxCollider>();
            // Each clone is named by its row index, 0 to 3.
            clone.name = i.ToString();

            // The renderer is removed, so the clone keeps only its collider and acts as an
            // invisible click target over its menu row.
            Destroy(clone.GetComponent<MeshRenderer>());
        }
    }

    void OnEnable()
    {
        BG.SetActive(true);

        if (mStrPrePage == null)
        {
            string strBG;
            // A missing key returns the default "e", and any value of two characters or fewer also
            // falls back to the MENUTIP section.
            if(IniConfig.ReadString(Framework_Menu_YesNo.mStrYesNoSection, "PrePage", "e", GlobalSetting.GetConfigReadOnlyPath()).Length <= 2)
            {
                strBG = "MENUTIP";
            }
            else
            {
                strBG = Framework_Menu_YesNo.mStrYesNoSection;
            }
            mStrPrePage = IniConfig.ReadString(strBG, "PrePage", "", GlobalSetting.GetConfigReadOnlyPath()).Split(new char[] { ',' });
            for (int i = 0; i < mStrPrePage.Length; ++i)
            {
                // Turns the two-character sequence backslash n from the config into a real line
                // break, so one caption can span two menu rows.
                mStrPrePage[i] = mStrPrePage[i].Replace("\\n", "\n");
            }
        }
        if (mStrResetBack == null)
        {
            string strBG;
            if(IniConfig.ReadString(Framework_Menu_YesNo.mStrYesNoSection, "ResetBack", "e", GlobalSetting.GetConfigReadOnlyPath()).Length <= 2)
            {
                strBG = "MENUTIP";
            }
            else
            {
                strBG = Framework_Menu_YesNo.mStrYesNoSection;
            }
            mStrResetBack = IniConfig.ReadString(strBG, "ResetBack", "", GlobalSetting.GetConfigReadOnlyPath()).Split(new char[] { ',' });
            for (int i = 0; i < mStrResetBack.Length; ++i)
            {
                mStrResetBack[i] = mStrResetBack[i].Replace("\\n", "\n");
            }
        }
        if (NonResetTickets == null)
        {
            NonResetTickets = IniConfig.ReadString("Bookkeeping", "NonResetTickets", "", GlobalSetting.GetConfigReadOnlyPath()).Split(new char[] { ',' });
        }
        if (NonResetPoints == null)
        {
            NonResetPoints = IniConfig.ReadString("Bookkeeping", "NonResetPoints", "", GlobalSetting.GetConfigReadOnlyPath()).Split(new char[] { ',' });
        }

        g_EntText.GetComponent<TextMesh>().fontSize = g_iFontSize;

        g_EntText.transform.localPosition = new Vector3(g_fStartX, g_EntText.transform.localPosition.y, g_EntText.transform.localPosition.z);

        // One extra row holds the header, so ten lines per page give eleven grid rows.
        g_iRows = g_iLinesPerPage + 1;
        g_iColumns = g_strCellText.GetLength(1);

        g_iCurPage = 1;
        g_iCanMoveItem = 1;
        float Xvalue = 0f;
        // Width and height are integers, so this division truncates and is zero only when the
        // width is less than the height.
        if (Screen.width / Screen.height * 1.00f == 0f)
        {
            g_EntText2.transform.localPosition = new Vector3(-130, 230, 0f);
            Xvalue = 300f / g_iColumns;
            g_EntText2.GetComponent<UILabel>().width = (int)Xvalue;
            Menu_entPageNo2.transform.localPosition = new Vector3(250, -250, 0);
        }
        else
        {
            Xvalue = 720f / g_iColumns;
            g_EntText2.GetComponent<UILabel>().width = (int)Xvalue;
            // Splits a 720-unit span evenly across the columns and centres the first label in its
            // slot; with 4 columns Xvalue is 180 and the columns fall at -270, -90, 90 and 270.
            g_EntText2.transform.localPosition = new Vector3(-360f + Xvalue / 2f, 230, 0);
            Menu_entPageNo2.transform.localPosition = new Vector3(250, -240, 0);
        }
        // Rounds up the data-row count, header excluded: 24 data rows at 10 per page give (24 + 9)
        // / 10 = 3 pages; an empty table still counts as one page.
        g_iTotalPage = (g_strCellText.GetLength(0) - 1 + g_iLinesPerPage - 1) / g_iLinesPerPage;
        if (g_iTotalPage <= 0) { g_iTotalPage = 1; }
        

        g_CellEnt = new GameObject[g_iRows, g_iColumns];
        g_CellEnt2 = new GameObject[g_iRows, g_iColumns];  //for chinese bookkeeping

        g_isReset = 0;
        g_iCurrentRow = 0;

        for (int i = 0; i < g_iRows; ++i)
        {
            for (int j = 0; j < g_iColumns; ++j)
            {
                Vector3 pos;
                pos.x = g_EntText.transform.position.x + g_fXInterVal * j;
                pos.y = g_EntText.transform.position.y + g_fYInterVal * i;
                pos.z = g_EntText.transform.position.z;

                Vector3 pos2;   //second one
                pos2.x = g_EntText2.transform.localPosition.x + g_fXInterVal * j;
                pos2.y = g_EntText2.transform.localPosition.y + g_fYInterVal * i;
                pos2.z = g_EntText2.transform.localPosition.z;

                GameObject clone;
                GameObject cloneLabel;
                clone = GameObject.Instantiate(g_EntText, pos, g_EntText.transform.rotation);
                cloneLabel = NGUITools.AddChild(BG,g_EntText2);
                // Labels step by the column width and by 35 units down per row, independent of
                // g_fXInterVal and g_fYInterVal.
                cloneLabel.transform.localPosition = new Vector3(g_EntText2.transform.localPosition.x + Xvalue * j, g_EntText2.transform.localPosition.y + -35 * i, 0);

                g_CellEnt[i, j] = clone;
                g_CellEnt2[i, j] = cloneLabel.gameObject;
            }
        }

        Menu_entPreNextPage.GetComponent<TextMesh>().text = mStrPrePage[GlobalSetting.iLanguage];
        Menu_entPreNextPage2.text = mStrPrePage[GlobalSetting.iLanguage];
        
        if (isBookKeeping)
        {
            string[] temp = mStrResetBack[GlobalSetting.iLanguage].Split(new char[] { '\n' });
            // Only the second line is kept, with an empty first line prepended, so the two-line
            // split in Update still finds two parts and the text stays on the back row.
            Menu_entResetBack.GetComponent<TextMesh>().text = "\n" + temp[1];
            Menu_entResetBack2.text = temp[1];
            // In bookkeeping mode the previous/next captions are replaced with the non-reset
            // points and tickets texts.
            Menu_entPreNextPage2.text = NonResetPoints[GlobalSetting.iLanguage] + "\n" + NonResetTickets[GlobalSetting.iLanguage];
            Menu_entPreNextPage.GetComponent<TextMesh>().text = NonResetPoints[GlobalSetting.iLanguage] + "\n" + NonResetTickets[GlobalSetting.iLanguage];
        }
        else
        {
            Menu_entResetBack.GetComponent<TextMesh>().text = mStrResetBack[GlobalSetting.iLanguage];
            Menu_entResetBack2.text = mStrResetBack[GlobalSetting.iLanguage];
        }

        // With one page, rows 0 and 1 are unreachable and the cursor starts on the reset row.
        if (g_iTotalPage > 1)
        {
            g_iStartRow = 0;
            Menu_entPreNextPage.SetActive(true);
            Menu_entPreNextPage2.gameObject.SetActive(true);
        }
        else
        {
            g_iStartRow = 2;
            Menu_entPreNextPage.SetActive(false);
            Menu_entPreNextPage2.gameObject.SetActive(false);
            if (isBookKeeping)
                Menu_entPreNextPage2.gameObject.SetActive(true);
        }

        g_iCurrentRow = g_iStartRow;

        SetText();
    }

    void Update()
    {
        if (g_iCanMoveItem <= 0) { return; }

        int iTemp;

        // iTemp is taken as the clicked menu row; rows above g_iStartRow are ignored.
        if (MessageManager.instance.WaitMessage("Click", gameObject, out iTemp))
        {
            if (iTemp >= g_iStartRow)
            {
                if (g_iCurrentRow == iTemp)
                {
                    // Clicking the row that is already selected raises KeyLeftArrow, the message
                    // the activation switch below waits for, so a second click acts like the
                    // activation key.
                    MessageManager.instance.SendMessage("KeyLeftArrow", null);
                }
                g_iCurrentRow = iTemp;
            }
        }

        //上下键选择菜单项
        if (MessageManager.instance.WaitMessage("KeyDownArrow") || MessageManager.instance.WaitMessage("KeyM"))
        {
            g_iCurrentRow++;
        }
        else if (MessageManager.instance.WaitMessage("KeyUpArrow"))
        {
            g_iCurrentRow--;
        }

        if (isBookKeeping)
        {
            // Bookkeeping mode pins the cursor regardless of input: row 1 (next page) when there
            // are several pages, row 3 (back) when there is one.
            g_iCurrentRow = g_iStartRow + 1;
        }
        else
        {
            // Wraps within g_iStartRow..3, so one step below the first reachable row lands on
            // back, and one step past back lands on the first reachable row.
            if (g_iCurrentRow >= 4)
            {
                g_iCurrentRow = g_iStartRow;
            }
            else if (g_iCurrentRow < g_iStartRow)
            {
                g_iCurrentRow = 3;
            }
        }

        Menu_entHotBox.transform.localPosition = v3HotBoxPos[g_iCurrentRow];

        //菜单项颜色切换
        if (g_iCurrentRow == 0)
        {
            // Each pair of rows shares one two-line label; the selected line is wrapped in NGUI
            // colour markup and the other label is reset to plain text, so the caption must have
            // at least two lines.
            string[] strLines = Menu_entPreNextPage.GetComponent<TextMesh>().text.Split(new char[] { '\n' });
            string strTmp2 = "[FF9933]" + strLines[0] + "[-]" + "\n" + strLines[1];

            Menu_entPreNextPage2.text = strTmp2;
            Menu_entResetBack2.text = Menu_entResetBack.GetComponent<TextMesh>().text;
            
        }
        else if (g_iCurrentRow == 1)
        {
            string[] strLines = Menu_entPreNextPage.GetComponent<TextMesh>().text.Split(new char[] { '\n' });
            string strTmp2 = strLines[0] + "\n[FF9933]" + strLines[1] + "[-]";

            Menu_entPreNextPage2.text = strTmp2;
            Menu_entResetBack2.text = Menu_entResetBack.GetComponent<TextMesh>().text;

        }
        else if (g_iCurrentRow == 2)
        {
            string[] strLines = Menu_entResetBack.GetComponent<TextMesh>().text.Split(new char[] { '\n' });
            string strTmp2=string.Empty;
            strTmp2 =  "[FF9933]" + strLines[0] + "[-]" + "\n" + strLines[1];

            Menu_entResetBack2.text = strTmp2;
            Menu_entPreNextPage2.text = Menu_entPreNextPage.GetComponent<TextMesh>().text;

        }
        else if (g_iCurrentRow == 3)
        {
            string[] strLines = Menu_entResetBack.GetComponent<TextMesh>().text.Split(new char[] { '\n' });
            string strTmp2 = strLines[0] + "\n[FF9933]" + strLines[1] + "[-]";

            Menu_entResetBack2.text = strTmp2;
            Menu_entPreNextPage2.text = Menu_entPreNextPage.GetComponent<TextMesh>().text;

        }
        

        // Left and right arrow both activate the selected row.
        if (MessageManager.instance.WaitMessage("KeyLeftArrow") || MessageManager.instance.WaitMessage("KeyRightArrow"))
        {
            switch (g_iCurrentRow)
            {
                case 0:
                    {
                        g_iCurPage--;
                        // Page changes wrap around: moving back from page 1 goes to the last page,
                        // and SetText refills the grid.
                        if (g_iCurPage <= 0) { g_iCurPage = g_iTotalPage; }
                        SetText();
                    }
                    break;
                case 1:
                    {
                        g_iCurPage++;
                        if (g_iCurPage > g_iTotalPage) { g_iCurPage = 1; }
                        SetText();
                    }
                    break;
                case 2:
                    {
                        // Blocks Update until the coroutine reads a yes or no answer.
                        g_iCanMoveItem = 0;
                        Menu_entYesNoRoot.SetActive(true);
                        StartCoroutine(GameReset_Routine());
                    }
                    break;
                case 3:
                    {
                        MessageManager.instance.SendMessage("Menu_ObjectLoad_Exit", null);

                        // The cell objects are destroyed on exit because OnEnable creates a fresh
                        // set on every enable.
                        for (int i = 0; i < g_iRows; ++i)
                        {
                            for (int j = 0; j < g_iColumns; ++j)
                            {
                                if (g_CellEnt[i, j] != null) { Destroy(g_CellEnt[i, j]); }
                                if (g_CellEnt2[i, j] != null) { Destroy(g_CellEnt2[i, j]); }//for chinese bookkeeping
                            }
                        }

                        gameObject.SetActive(false);
                    }
                    break;
                default: break;
            }
        }

        //设置页数显示
        Menu_entPageNo.GetComponent<TextMesh>().text = "P" + g_iCurPage.ToString() + "/" + g_iTotalPage.ToString();
        // Refreshed every frame, so page changes and a reset appear at once.
        Menu_entPageNo2.text = "P" + g_iCurPage.ToString() + "/" + g_iTotalPage.ToString();
    }

    /// <summary>
    /// Polls one message each frame until the yes/no panel answers; on yes, the first reset
    /// destroys every data cell but keeps the header row, then collapses the menu to one page.
    /// </summary>
    IEnumerator GameReset_Routine()
    {
        while (true)
        {
            yield return 0;

            if (MessageManager.instance.WaitMessage("Menu_Confirm_Yes"))
            {
                // g_isReset makes a repeated yes a no-op, since the data cells are already gone.
                if (g_isReset <= 0)
                {
                    g_isReset = 1;
                    for (int i = 1; i < g_iRows; ++i)
                    {
                        for (int j = 0; j < g_iColumns; ++j)
                        {
                            Destroy(g_CellEnt[i, j]);
                        }
                    }
                    for (int i = 1; i < g_iRows; ++i)
                    {
                        for (int j = 0; j < g_iColumns; ++j)
                        {
                            Destroy(g_CellEnt2[i, j]);//for chinese bookkeeping
                        }
                    }
                    //设置页数显示
                    g_iTotalPage = 1;
                    // g_iStartRow 2 confines the cursor to the reset and back rows from here on.
                    g_iCurPage = 1;
                    g_iStartRow = 2;
                    Menu_entPreNextPage.SetActive(false);
                    Menu_entPreNextPage2.gameObject.SetActive(false);


                }
                break;
            }
            else if (MessageManager.instance.WaitMessage("Menu_Confirm_No"))
            {
                break;
            }
        }
        // Runs after either answer and gives input back to Update.
        g_iCanMoveItem = 1;
    }

    /// <summary>
    /// Writes the header and the current page into both grids and blanks the unused lines of a
    /// short last page.
    /// </summary>
    void SetText()
    {
        int startPage = g_iCurPage - 1;
        int iLine, iLineCount;

        // A full page is shown unless the current page runs past the data: with 24 data rows and
        // 10 per page, page 3 gives 24 - 30 < 0 and shows 24 % 10 = 4 lines; with exactly 20 rows,
        // page 2 gives 0 and shows a full 10.
        if ((g_strCellText.GetLength(0) - 1) - (g_iCurPage) * g_iLinesPerPage >= 0)
        {
            iLineCount = this.g_iLinesPerPage;
        }
        else
        {
            iLineCount = (g_strCellText.GetLength(0) - 1) % g_iLinesPerPage;
        }

        // The header comes from table row 0 and is the same on every page.
        for (int j = 0; j < g_iColumns; ++j)
        {
            g_CellEnt[0, j].GetComponent<TextMesh>().text = g_strCellText[0, j];
            g_CellEnt2[0, j].GetComponent<UILabel>().text = g_strCellText[0, j];
        }
        for (iLine = 0; iLine < iLineCount; ++iLine)
        {
            for (int j = 0; j < g_iColumns; ++j)
            {
                // Table row iLine + 1 + (page - 1) × lines per page: on page 2 of 10-line pages,
                // grid row 1 shows table row 11.
                g_CellEnt[iLine + 1, j].GetComponent<TextMesh>().text = g_strCellText[iLine + 1 + startPage * g_iLinesPerPage, j];
                g_CellEnt2[iLine + 1, j].GetComponent<UILabel>().text = g_strCellText[iLine + 1 + startPage * g_iLinesPerPage, j];
            }
        }
        // Clears the remaining grid rows so that no text from an earlier page stays on screen.
        for (; iLine < g_iLinesPerPage; ++iLine)
        {
            for (int j = 0; j < g_iColumns; ++j)
            {
                g_CellEnt[iLine + 1, j].GetComponent<TextMesh>().text = "";
                g_CellEnt2[iLine + 1, j].GetComponent<UILabel>().text = "";
            }
        }
    }
}
