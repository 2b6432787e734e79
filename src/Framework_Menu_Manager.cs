/*
 * Runs an in-game service menu built from one flat array of Menu_Struct rows, where each row's
 * Level says which screen it belongs to. Every frame Update turns hardware keys into arrow
 * messages and calls MenuText. MenuText rebuilds the label text for the current level and starts
 * the ItemSelection coroutine, which moves the selection and acts on the selected row according to
 * its type string. Row values are loaded from the global settings table when the object is enabled
 * and written back when leaving through a "Back to game" row. Some row types run their own screen
 * in a coroutine, such as the reset confirmation and the bookkeeping tables, and block selection
 * through g_iCanMoveItem until they finish.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Diagnostics;

#pragma warning disable 618
/// <summary>
/// Enabling the GameObject enters the menu through OnEnable; the Back to game row ends it by
/// disabling the object, so each visit starts again at level 0.
/// </summary>
public class Framework_Menu_Manager : MonoBehaviour {
    /// <summary>
    /// Every row of every screen. A row is shown when its Level equals iMenueLevel and its
    /// strItemState is not "hideitem". Rows of one level must sit next to each other, because
    /// ItemSelection counts visible rows forward from the level's first row without checking Level
    /// again.
    /// </summary>
    public Menu_Struct[] Menu_Main_Array;
    /// <summary>
    /// Clone of Menu_Main_Array taken in Awake, before any value is loaded; the full reset in
    /// GameReset_Routine copies it back over the live array before applying defaults.
    /// </summary>
    private Menu_Struct[] Menu_Main_ArrayBackup;

    /// <summary>
    /// Highlight bar for the selected row. InitHotboxButton also copies it as the template for the
    /// per-row click targets, and ItemSelection moves it to the selected row.
    /// </summary>
    public GameObject Menu_entHotBox;
    /// <summary>
    /// Each GameObject here carries a TextMesh that Awake sizes from the MENU FontSize setting. The
    /// UILabel next to it is what MenuText and ItemSelection fill and highlight; titles and version
    /// text are written to both.
    /// </summary>
    public GameObject Menu_entContainer;
    public UILabel Menu_entContainer2;
    public GameObject Menu_entGrayContainer;
    public GameObject Menu_entValue;
    public UILabel Menu_entValue2;
    public GameObject Menu_entGrayValue;
    public GameObject Menu_entVersion;
    public UILabel Menu_entVersion2;
    public GameObject Menu_entTitle;
    public UILabel Menu_entTitle2;
    public GameObject Menu_entInputTip;
    public UILabel Menu_entInputTip2;
    /// <summary>
    /// Root of the yes/no confirmation shown for GameReset rows; OnEnable hides it.
    /// </summary>
    public GameObject Menu_entYesNoRoot;
    /// <summary>
    /// Root of the bookkeeping table. Its Framework_Menu_Bookkeeping component receives the cell
    /// texts and reports through g_isReset whether the data should be cleared.
    /// </summary>
    public GameObject Menu_entBookkeeping;

    /// <summary>
    /// Project name per language, from the comma-separated MENU ProjectName entry indexed by
    /// GlobalSetting.iLanguage.
    /// </summary>
    private string[] g_strProjectName;
    /// <summary>
    /// Language at the moment the menu was entered; Back to game restarts the player when the
    /// current language differs from it.
    /// </summary>
    private int iOld_Language;

    /// <summary>
    /// Raised with bEnter true and bExitSave false from OnEnable, and with bEnter false and the
    /// save flag when leaving through Back to game.
    /// </summary>
    public delegate void MenuEvent(bool bEnter, bool bExitSave);
    /// <summary>
    /// Receives the Menu_Main_Array index of a row whose value was changed by UI Config or by a
    /// config reset.
    /// </summary>
    public delegate void MenuItemChangeEvent(int iCurrentRow);
    public static event MenuEvent OnMenuEvent;
    public static event MenuItemChangeEvent OnMenuItemChangeEvent;

    /// <summary>
    /// Seconds since each input-test row last changed its shown value. It is allocated once, on the
    /// first InputTest entry, with one slot per Level 2 row.
    /// </summary>
    private float[] g_fInputDisplayTime;

    public float m_fTopY;
    public float m_fBottomY;
    public float m_fLeftX;
    /// <summary>
    /// Right edge for the tip panel. OnEnable places the panel 19 units left of it and derives
    /// m_fRightX as this edge minus the panel width.
    /// </summary>
    public float m_fTipRightX;
    private float m_fRightX;
    /// <summary>
    /// Value column edge used while an input test runs; m_fValueRightX is restored from m_fRightX
    /// when the test ends.
    /// </summary>
    public float m_fInputTestRightX;

    public GameObject mObjMenuTip;
    /// <summary>
    /// Default values indexed as [row, language]. Resets copy from the current language's column,
    /// so a default may differ per language.
    /// </summary>
    public float[,] Menu_DefaultValue;

    public GameObject mObjMenuTipImg;
    public GameObject mObjMenuTipTxt;
    public GameObject mObjMenuTipTitle;

    public Camera mCamMenu;
    public GameObject mObjButtonAdd;
    public GameObject mObjButtonSub;
    public Font Other_Font;
    public Font Cn_Font;

    /// <summary>
    /// Version text, read from the writable config path, unlike the other MENU entries, which come
    /// from the read-only path.
    /// </summary>
    private string g_strVer;
    /// <summary>
    /// Set to 1 when a changed setting has RestartEXE, so Back to game restarts the player after
    /// saving.
    /// </summary>
    private int g_RestartExe;
    private float m_fValueRightX;
    private string[] mStrPressTestButtontoexit;
    private string[] mStrMainMenu;
    private string[] mStrTipTitle;
    private string[] g_StrBookkeepingTitle;
    /// <summary>
    /// Row limit for the daily record table, from DailyRecord ShowTotalLine.
    /// </summary>
    private int mShowTotalLines;
    /// <summary>
    /// Level of the rows being shown. Level 0 is the main menu; navigate, back and the special row
    /// types set it to the selected row's jump.x.
    /// </summary>
    private int iMenueLevel;
    /// <summary>
    /// Selected row saved on entering InputTest or Time Setting and restored when they exit.
    /// </summary>
    private int g_iLastMenuRow;
    /// <summary>
    /// Selected row counted among the visible rows of the current level, not an index into
    /// Menu_Main_Array.
    /// </summary>
    private int g_iCurrentRow;
    /// <summary>
    /// Selected rows of the parent levels. Navigate pushes and back pops, so every back row needs
    /// an earlier navigate on the way in.
    /// </summary>
    private System.Collections.Generic.Stack<int> stack_g_iCurrentRow;
    /// <summary>
    /// Menu_Main_Array index of the selected row. ItemSelection recomputes it on each run, and
    /// GameReset_Routine and the InputTest loop read it.
    /// </summary>
    private int iCurrentArrayRow;
    private Framework_UART_Manager mUartManager;
    /// <summary>
    /// Vertical spacing and top offset of the click targets, read from HotBox_H and HotBox_T.
    /// </summary>
    private float fHotBox_H;
    private float fHotBox_T;
    private GameObject mLastPickObj;
    /// <summary>
    /// Per-row positions of the click targets, created lazily with 32 entries.
    /// </summary>
    private Vector3[] v3HotBoxPos;
    private GameObject[] mObjHotBoxButtons;
    /// <summary>
    /// Set by GameMode_navigate and by the config resets; Back to game writes the full settings
    /// file only when it is true.
    /// </summary>
    private bool mbSaveSettings;
    /// <summary>
    /// Scratch state that MenuText rebuilds each frame. iFirstRowFound is the array index of the
    /// level's first visible row, or -1 when the level has none.
    /// </summary>
    private int iMenuIndex;
    private int iFirstRowFound;
    private string strItem;
    private string strItemGray;
    private string strItemTmpValue;
    private string strValue;
    private string strValue1;
    private string strValueGray;
    private int iTotalRow;
    private string[] OtherValueArray;
    private string strTmp;

    private void Awake()
    {
        // Awake runs once per object, so the backup holds the array as configured before OnEnable
        // loads stored values into it.
        if (Menu_Main_ArrayBackup == null)
        {
            Menu_Main_ArrayBackup = (Menu_Struct[])Menu_Main_Array.Clone();
        }
        // Every comma-separated text list read here is indexed by GlobalSetting.iLanguage, so each
        // list needs an entry for every language.
        int iFontSize = IniConfig.ReadInt("MENU", "FontSize", 40, GlobalSetting.GetConfigReadOnlyPath());
        TextMesh Container = Menu_entContainer.GetComponent<TextMesh>();
        Container.fontSize = iFontSize;

        Container = Menu_entGrayContainer.GetComponent<TextMesh>();
        Container.fontSize = iFontSize;

        Container = Menu_entValue.GetComponent<TextMesh>();
        Container.fontSize = iFontSize;

        Container = Menu_entGrayValue.GetComponent<TextMesh>();
        Container.fontSize = iFontSize;

        Container = Menu_entInputTip.GetComponent<TextMesh>();
        Container.fontSize = iFontSize;

        Container = Menu_entTitle.GetComponent<TextMesh>();
        Container.fontSize = iFontSize;

        int iVerSize = IniConfig.ReadInt("MENU", "VerFontSize", 40, GlobalSetting.GetConfigReadOnlyPath());
        Container = Menu_entVersion.GetComponent<TextMesh>();
        Container.fontSize = iVerSize;

        fHotBox_H = IniConfig.ReadFloat("MENU", "HotBox_H", 4.6f, GlobalSetting.GetConfigReadOnlyPath());
        fHotBox_T = IniConfig.ReadFloat("MENU", "HotBox_T", 2.5f, GlobalSetting.GetConfigReadOnlyPath());

        // Scales the highlight bar height with the font size relative to the default 40: FontSize
        // 60 makes it 1.5 times as tall.
        Menu_entHotBox.transform.localScale = new Vector3(Menu_entHotBox.transform.localScale.x, Menu_entHotBox.transform.localScale.y * iFontSize / 40.0f, Menu_entHotBox.transform.localScale.z);

        // Add and Sub are squares as tall as the highlight bar. MenuClick restores this same scale
        // after a press.
        mObjButtonAdd.transform.localScale = new Vector3(Menu_entHotBox.transform.localScale.y, Menu_entHotBox.transform.localScale.y, 1);
        mObjButtonSub.transform.localScale = mObjButtonAdd.transform.localScale;

        mStrPressTestButtontoexit = IniConfig.ReadString("MENU", "ExitInputTest", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',');
        mStrMainMenu = IniConfig.ReadString("MENU", "MainMenu", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',');
        mStrTipTitle = IniConfig.ReadString("MENU", "TipTitle", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',');

        g_strProjectName = IniConfig.ReadString("MENU", "ProjectName", "ProjectNameEn,ProjectNameCn", GlobalSetting.GetConfigReadOnlyPath()).Split(',');

        g_strVer = IniConfig.ReadString("MENU", "Version", "Error", GlobalSetting.GetConfigPath());
        Menu_entVersion.GetComponent<TextMesh>().text = g_strProjectName[GlobalSetting.iLanguage] + g_strVer;
        Menu_entVersion2.text = g_strProjectName[GlobalSetting.iLanguage] + g_strVer;

        Menu_entTitle.GetComponent<TextMesh>().text = mStrMainMenu[GlobalSetting.iLanguage];
        Menu_entTitle2.text = mStrMainMenu[GlobalSetting.iLanguage];

        // Coin column cleared together with column 0 by reset case 5.
        m_iClearCoinsColumn = IniConfig.ReadInt("MENU", "ClearCoinsColumn", 6, GlobalSetting.GetConfigReadOnlyPath());
    }

    // Use this for initialization
    private void Start()
    {
    }

    private void OnEnable()
    {
        // Runs on every entry into the menu. It notifies listeners, mutes sound, starts at row 0
        // of level 0 with an empty row stack, and switches every I/O board into test mode.
        if (OnMenuEvent != null)
        {
            OnMenuEvent(true, false);
        }

        mbSaveSettings = false;

        DRAVALIX_SoundManage.SetAllMute(true);


        g_iCurrentRow = iMenueLevel = 0;
        stack_g_iCurrentRow = new System.Collections.Generic.Stack<int>();

        iOld_Language = GlobalSetting.iLanguage;
        // Movement is allowed again, even if the last visit ended while a blocking row had it off.
        g_iCanMoveItem = 1;
        mObjMenuTipTitle.GetComponent<TextMesh>().text = mStrTipTitle[GlobalSetting.iLanguage];
        // Hides the input tip, confirmation and table so none stays open from an earlier visit.
        Menu_entInputTip.SetActive(false);
        Menu_entInputTip2.gameObject.SetActive(false);
        Menu_entYesNoRoot.SetActive(false);
        Menu_entBookkeeping.SetActive(false);
        Framework_UART_Manager.instance.EnterMenu(true);

        int i;
        for (i = 0; i < Menu_Main_Array.Length; i++)
        {
            // Loads each stored row value from the global settings under Root.GameMode plus its
            // ID, passing -178 as the fallback. Level 2 rows are input-test rows and are not
            // loaded.
            if (Menu_Main_Array[i].strValueID.Length > 0 && Menu_Main_Array[i].Level != 2)
            {
                Menu_Main_Array[i].Value = GlobalSetting.GetMenuSetting("Root.GameMode." + Menu_Main_Array[i].strValueID, -178);
            }
            if (Menu_Main_Array[i].Level == 2)
            {
                for (int j = 0; j < GlobalSetting.IOBoardCount; j++)
                {
                    for (int k = 0; k < Framework_UART_Manager.instance.UART_Read_ControlData[j].Length; k++)
                    {
                        // Level 2 rows flag each UART control entry whose name starts with their
                        // ID for hardware testing. IndexOf returning 0 is a prefix match, so an
                        // empty ID would match every entry.
                        if (Framework_UART_Manager.instance.UART_Read_ControlData[j][k].Name.IndexOf(Menu_Main_Array[i].strValueID) == 0)
                        {
                            Framework_UART_Manager.instance.UART_Read_ControlData[j][k].HardWareTest = 1;
                        }
                    }
                }
            }
        }

        g_RestartExe = 0;

        // Places the tip panel 19 units left of m_fTipRightX; the value column edge is that edge
        // minus the panel width.
        mObjMenuTip.transform.localPosition = new Vector3(m_fTipRightX - 19, mObjMenuTip.transform.localPosition.y, mObjMenuTip.transform.localPosition.z);
        m_fRightX = m_fTipRightX - mObjMenuTip.transform.localScale.x;
        m_fValueRightX = m_fRightX;

        for (i = 0; i < GlobalSetting.IOBoardCount; i++)
        {
            Framework_UART_Manager.instance.SetData("TestMode", 1, i);
        }
    }

    private void InitHotboxButton(int iTotalRows)
    {
        // Keeps one invisible click target per visible row. On the first call it makes 32 copies
        // of the highlight bar, each with a BoxCollider, no renderer, this object as parent and
        // its index as name. MenuClick parses that name back into the row number. Only the first
        // 32 rows get targets.
        if (v3HotBoxPos == null)
        {
            int MenuRow = 32;
            v3HotBoxPos = new Vector3[MenuRow];
            mObjHotBoxButtons = new GameObject[MenuRow];

            for (int i = 0; i < MenuRow; i++)
            {
                GameObject HotBoxButton;
                HotBoxButton = Instantiate(Menu_entHotBox);
                HotBoxButton.transform.parent = this.gameObject.transform;
                HotBoxButton.AddComponent<BoxCollider>();
                HotBoxButton.name = i.ToString();
                Destroy(HotBoxButton.GetComponent<MeshRenderer>());

                HotBoxButton.SetActive(false);
                mObjHotBoxButtons[i] = HotBoxButton;
            }
        }

        for (int i = 0; i < 32; i++)
        {
            if (i < iTotalRows)
            {
                // Row i sits fHotBox_T plus i times fHotBox_H below the item label. With the
                // defaults 2.5 and 4.6, row 2 is 11.7 units below it.
                v3HotBoxPos[i] = new Vector3(Menu_entHotBox.transform.position.x, Menu_entContainer.transform.position.y - fHotBox_T - i * fHotBox_H, Menu_entHotBox.transform.position.z);
                mObjHotBoxButtons[i].transform.position = v3HotBoxPos[i];
                mObjHotBoxButtons[i].SetActive(true);
            }
            else
            {
                mObjHotBoxButtons[i].SetActive(false);
            }
        }
    }

    private void MenuClick()
    {
        // Touch input: a left press casts a ray from the menu camera. Add and Sub send right and
        // left arrow messages and shrink to 80% until release. Any other hit is taken as a row
        // target and sends Click with its parent object, which ItemSelection waits for with this
        // object, and int.Parse of its name. That parse requires the hit collider's name to be a
        // number, as it is for the targets.
        Vector3 mousePosition = Input.mousePosition;
        //  Click Mouse LButton
        if (Input.GetMouseButtonDown(0))
        {
            // Create a simple Ray cast object  
            Ray ray = mCamMenu.ScreenPointToRay(mousePosition);
            RaycastHit hit;

            //  Detects if there is a hit with the ray  
            if (Physics.Raycast(ray, out hit))
            {
                //  Gets a reference to the GUI Texture that was hit and displays its name  
                if ("Framework_Menu_BAdd" == hit.collider.gameObject.name)
                {
                    MessageManager.instance.SendMessage("KeyRightArrow", null);
                    mLastPickObj = hit.collider.gameObject;
                    mLastPickObj.transform.localScale = new Vector3(mLastPickObj.transform.localScale.x * 0.8f, mLastPickObj.transform.localScale.y * 0.8f, 1);
                }
                else if ("Framework_Menu_BSub" == hit.collider.gameObject.name)
                {
                    MessageManager.instance.SendMessage("KeyLeftArrow", null);
                    mLastPickObj = hit.collider.gameObject;
                    mLastPickObj.transform.localScale = new Vector3(mLastPickObj.transform.localScale.x * 0.8f, mLastPickObj.transform.localScale.y * 0.8f, 1);
                }
                else
                {
                    MessageManager.instance.SendMessage("Click", hit.collider.gameObject.transform.parent.gameObject, int.Parse(hit.collider.gameObject.name));
                }                                  
            }
        }
        else if (Input.GetMouseButtonUp(0) && mLastPickObj != null)
        {
            // Release restores the button scale set in Awake, the height of the highlight bar.
            mLastPickObj.transform.localScale = new Vector3(Menu_entHotBox.transform.localScale.y, Menu_entHotBox.transform.localScale.y, 1);
            mLastPickObj = null;
        }
    }

    // Update is called once per frame
    private void Update()
    {

        for (int i = 0; i < GlobalSetting.IOBoardCount; i++)
        {
            // Each board's service coin and repair keys, and the per-player keys named with the
            // player index appended, act as left and right arrows. The menu is therefore driven
            // the same way from the cabinet as from a keyboard.
            if (Framework_UART_Manager.instance.GetData("KeyServerCoin", i) == 1)
            {
                MessageManager.instance.SendMessage("KeyLeftArrow", null);
            }
            if (Framework_UART_Manager.instance.GetData("KeyRepair", i) == 1)//OK
            {
                MessageManager.instance.SendMessage("KeyRightArrow", null);
            }
            for (int j = 0; j < GlobalSetting.iTotalPlayers; j++)
            {
                if (Framework_UART_Manager.instance.GetData("KeyServerCoin" + j, i) == 1)
                {
                    MessageManager.instance.SendMessage("KeyLeftArrow", null);
                }
                if (Framework_UART_Manager.instance.GetData("KeyRepair" + j, i) == 1)//OK
                {
                    MessageManager.instance.SendMessage("KeyRightArrow", null);
                }
            }
        }

        // MenuText runs every frame and starts ItemSelection from there, so key handling happens
        // once per frame while movement is allowed.
        MenuText();

        if (GlobalSetting.bMenuTouchMode)
        {
            MenuClick();
        }
    }

    public void ChangeItemValue(string strID, Hashtable hashTable)
    {
        // Overwrites fields of the row whose strValueID equals strID. strID must match a row: with
        // no match iRow ends at the array length and the first write goes out of range. Values are
        // unboxed with exact casts, so Value must be boxed as float and Bound as Vector2; a boxed
        // int under Value throws InvalidCastException. Unknown keys are ignored.
        int iRow = 0;
        for (iRow = 0; iRow < Menu_Main_Array.Length; iRow++)
        {
            if (strID == Menu_Main_Array[iRow].strValueID)
            {
                break;
            }
        }
        foreach (System.Collections.DictionaryEntry de in hashTable)
        {
            switch (de.Key.ToString())
            {
                case "Text_Item":
                    Menu_Main_Array[iRow].Text_Item = (string)de.Value;
                    break;
                case "Text_CN":
                    Menu_Main_Array[iRow].Text_CN = (string)de.Value;
                    break;
                case "type":
                    Menu_Main_Array[iRow].type = (string)de.Value;
                    break;
                case "Value":
                    Menu_Main_Array[iRow].Value = (float)de.Value;
                    break;
                case "strDefaultValue":
                    Menu_Main_Array[iRow].strDefaultValue = (string)de.Value;
                    break;
                case "strItemState":
                    Menu_Main_Array[iRow].strItemState = (string)de.Value;
                    break;
                case "Bound":
                    Menu_Main_Array[iRow].Bound = (Vector2)de.Value;
                    break;
                case "OtherValue":
                    Menu_Main_Array[iRow].OtherValue = (string)de.Value;
                    break;
                case "StrTipValue":
                    Menu_Main_Array[iRow].StrTipValue = (string)de.Value;
                    break;
            }
        }
    }

    private string GetTrueStringValue(string strValue, int iLanguage)
    {
        // Picks one language's part from '^' separated text. "Start^Iniciar" gives "Iniciar" for
        // language 1 and a single space for language 2. Text without '^' is returned whole for
        // every language.
        if (strValue.Contains("^"))
        {
            string[] s = strValue.Split('^');
            if (iLanguage >= s.Length)
                return " ";
            return s[iLanguage];
        }
        else
        {
            return strValue;
        }
    }

    /// <summary>
    /// Gate for selection. While it is 0, MenuText neither starts ItemSelection nor re-shows the
    /// tip panel. Row types that run their own screen set it to 0 and restore 1 when done.
    /// </summary>
    int g_iCanMoveItem = 1;
    private void MenuText()
    {
        // Rebuilds the item and value text of the current level from scratch every frame, so the
        // highlight markup added by ItemSelection never accumulates. Each visible row adds exactly
        // one line to both the normal and the gray strings. Line n of each label therefore stays
        // on visible row n, which ItemSelection and the click targets rely on.
        iFirstRowFound = -1;
        iTotalRow = 0;
        strValue = string.Empty;
        strValue1 = string.Empty;
        strValueGray = string.Empty;
        strItem = string.Empty;
        strItemGray = string.Empty;

        for (iMenuIndex = 0; iMenuIndex < Menu_Main_Array.Length; iMenuIndex++)
        {
            if (Menu_Main_Array[iMenuIndex].Level != iMenueLevel)
            {
                // Menu other level
                continue;
            }
            if (Menu_Main_Array[iMenuIndex].strItemState == "hideitem")
            {
                // Don't show.
                continue;
            }
            else
            {
                iTotalRow++;
            }


            if (iFirstRowFound < 0)
            {
                iFirstRowFound = iMenuIndex;
            }
            strItemTmpValue = string.Empty;
            strItemTmpValue += GetTrueStringValue(Menu_Main_Array[iMenuIndex].Text_Item, GlobalSetting.iLanguage);
            // grayitem rows go into the gray strings and all others into the normal ones; the
            // newline below is added to both either way.
            switch (Menu_Main_Array[iMenuIndex].strItemState)
            {
                case "grayitem":
                    strItemGray += strItemTmpValue;
                    break;
                default:
                    strItem += strItemTmpValue;
                    break;
            }
            strItemGray += "\n";
            strItem += "\n";

            if (Menu_Main_Array[iMenuIndex].strItemState != "hidevalue")
            {
                strItemTmpValue = string.Empty;
                // Value text. With no OtherValue or a numeric list it is the number itself, and a
                // percent list shows it times 100 with '%', so 0.25 shows 25%. Any other
                // OtherValue is a '_' list of labels indexed by the value: "Off_On" with Value 1
                // shows "On", so Value must stay within the list.
                if (Menu_Main_Array[iMenuIndex].OtherValue.Length <= 0 || IsDigital(Menu_Main_Array[iMenuIndex].OtherValue))
                {
                    if (!IsPercent(Menu_Main_Array[iMenuIndex].OtherValue))
                    {
                        strItemTmpValue += Menu_Main_Array[iMenuIndex].Value;
                    }
                    else
                    {
                        strItemTmpValue += Menu_Main_Array[iMenuIndex].Value * 100;
                        strItemTmpValue += "%";
                    }
                }
                else
                {
                    strTmp = GetTrueStringValue(Menu_Main_Array[iMenuIndex].OtherValue, GlobalSetting.iLanguage);
                    OtherValueArray = strTmp.Split('_');
                    strItemTmpValue += OtherValueArray[(int)(Menu_Main_Array[iMenuIndex].Value)];
                }
                switch (Menu_Main_Array[iMenuIndex].strItemState)
                {
                    case "grayitem":
                        strValueGray += strItemTmpValue;
                        break;
                    default:
                        strValue += strItemTmpValue;
                        break;
                }

            }

            if (Menu_Main_Array[iMenuIndex].strItemState != "hidevalue")
            {
                // Builds the same value text a second time into strValue1, the string written to
                // the value label.
                strItemTmpValue = string.Empty;
                if (Menu_Main_Array[iMenuIndex].OtherValue.Length <= 0 || IsDigital(Menu_Main_Array[iMenuIndex].OtherValue))
                {
                    if (!IsPercent(Menu_Main_Array[iMenuIndex].OtherValue))
                    {
                        strItemTmpValue += Menu_Main_Array[iMenuIndex].Value;
                    }
                    else
                    {
                        strItemTmpValue += Menu_Main_Array[iMenuIndex].Value * 100;
                        strItemTmpValue += "%";
                    }
                }
                else
                {
                    strTmp = GetTrueStringValue(Menu_Main_Array[iMenuIndex].OtherValue, GlobalSetting.iLanguage);
                    OtherValueArray = strTmp.Split('_');
                    strItemTmpValue += OtherValueArray[(int)(Menu_Main_Array[iMenuIndex].Value)];
                }
                switch (Menu_Main_Array[iMenuIndex].strItemState)
                {
                    case "grayitem":
                        strValueGray += strItemTmpValue;
                        break;
                    default:
                        strValue1 += strItemTmpValue;
                        break;
                }
                // Rows whose tip contains "icket" and whose list is not percent get the current
                // language's part of the tip appended. This splits on '^' directly, so such a tip
                // needs a part for every language.
                if (Menu_Main_Array[iMenuIndex].StrTipValue.Contains("icket") && !IsPercent(Menu_Main_Array[iMenuIndex].OtherValue))
                {
                    string[] s = Menu_Main_Array[iMenuIndex].StrTipValue.Split('^');
                    strValue1 += " " + s[GlobalSetting.iLanguage];
                }
            }
            else
            {
                strValue1 += string.Empty;
            }
            strValueGray += "\n";
            strValue += "\n";
            strValue1 += "\n";

        }// END OF Loop MenuItem

        // Only these two strings reach the labels; ItemSelection then highlights the selected line
        // in them.
        Menu_entContainer2.text = strItem;
        Menu_entValue2.text = strValue1;

        // Positions the click targets for this frame's visible row count before ItemSelection
        // reads them.
        InitHotboxButton(iTotalRow);


        if (g_iCanMoveItem > 0)
        {
            StartCoroutine(ItemSelection(iTotalRow, iFirstRowFound));
        }

        if (iMenueLevel <= 0 && g_iCanMoveItem > 0)
        {
            mObjMenuTip.SetActive(true);
        }
    }

    /// <summary>
    /// Item Arrow Select
    /// </summary>
    /// <param name="iRows"></param>
    /// <param name="iFirstRow"></param>
    /// <returns></returns>
    private IEnumerator ItemSelection(int iRows, int iFirstRow)
    {
        int iKeyValue = -10000;// Left or Right Arrow value.The purpose for distinguishing between pressing the arrow key and using the arrow key and move the mouse.
        int iMouseClickNum;
        // Runs one frame of selection and row handling. Most row types finish within this call.
        // InputTest, Speaker, Command, PC information, OtherTest and Back to game yield and keep
        // running over later frames. A tap on the row that is already selected also sends a right
        // arrow, so a second tap acts like OK.
        if (MessageManager.instance.WaitMessage("Click", this.gameObject, out iMouseClickNum))
        {
            if (g_iCurrentRow == iMouseClickNum)
            {
                MessageManager.instance.SendMessage("KeyRightArrow", null);
            }
            g_iCurrentRow = iMouseClickNum;
        }

        // Down arrow or the M key moves down and the up arrow moves up. On level 2, the input test
        // screen, keys do not move the selection.
        if ((MessageManager.instance.WaitMessage("KeyDownArrow") || MessageManager.instance.WaitMessage("KeyM")) && iMenueLevel != 2)
        {
            g_iCurrentRow = g_iCurrentRow + 1;
        }
        else if (MessageManager.instance.WaitMessage("KeyUpArrow") && iMenueLevel != 2)
        {
            g_iCurrentRow = g_iCurrentRow - 1;
        }

        // Wraps around: with 5 rows, moving down from row 4 gives row 0, and moving up from row 0
        // gives row 4.
        if (g_iCurrentRow >= iRows)
        {
            g_iCurrentRow = 0;
        }
        else if (g_iCurrentRow < 0)
        {
            g_iCurrentRow = iRows - 1;
        }

        // Maps the visible row to an array index by counting non-hidden rows from the level's
        // first row. With row 10 shown, 11 hidden and 12 shown, visible row 1 becomes index 12.
        // The loop has no Level check, so it relies on the level's rows being contiguous.
        iCurrentArrayRow = -1;
        for (int i = iFirstRow; true; i++)
        {
            if (Menu_Main_Array[i].strItemState != "hideitem")
            {
                iCurrentArrayRow++;
            }
            if (iCurrentArrayRow >= g_iCurrentRow)
            {
                iCurrentArrayRow = i;
                break;
            }

        }


        // Add and Sub appear only in touch mode and only for rows that show a value.
        if (Menu_Main_Array[iCurrentArrayRow].strItemState != "hidevalue" && GlobalSetting.bMenuTouchMode)
        {
            mObjButtonAdd.SetActive(true);
            mObjButtonSub.SetActive(true);
        }
        else
        {
            mObjButtonAdd.SetActive(false);
            mObjButtonSub.SetActive(false);
        }

        mObjMenuTipImg.SetActive(false);
        mObjMenuTipTxt.SetActive(false);
        // Tip text. An "IMG:" prefix loads a Texture2D from Resources by the rest of the string.
        // Other text is wrapped by adding one character at a time and starting a new line once the
        // rendered width passes the tip panel width minus 5. The character that crossed the limit
        // stays before the break.
        if (Menu_Main_Array[iCurrentArrayRow].StrTipValue.Length > 0)
        {
            string sTipValue = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].StrTipValue, GlobalSetting.iLanguage);
            if (sTipValue.IndexOf("IMG:") == 0)
            {
                mObjMenuTipImg.GetComponent<Renderer>().material.mainTexture = Resources.Load(sTipValue.Substring(4), typeof(Texture2D)) as Texture2D;
                mObjMenuTipImg.SetActive(true);
            }
            else
            {
                mObjMenuTipTxt.GetComponent<TextMesh>().text = string.Empty;
                mObjMenuTipTxt.SetActive(true);
                string sTip = string.Empty;
                for (int index = 0; index < sTipValue.Length; index++)
                {
                    mObjMenuTipTxt.GetComponent<TextMesh>().text += sTipValue.Substring(index, 1);
                    sTip += sTipValue.Substring(index, 1);
                    if (mObjMenuTipTxt.GetComponent<Renderer>().bounds.size.x > mObjMenuTip.transform.localScale.x - 5)
                    {
                        sTip += "\n";
                        mObjMenuTipTxt.GetComponent<TextMesh>().text = string.Empty;
                    }
                }
                mObjMenuTipTxt.GetComponent<TextMesh>().text = sTip;
            }
        }

        // Moves the highlight bar to the selected row, using the positions MenuText set just
        // before for this frame's rows.
        Menu_entHotBox.transform.position = v3HotBoxPos[g_iCurrentRow];


        // Make current row hightline
        string strValueContainer = Menu_entContainer2.text;
        // Wraps the selected line of both labels in color markup closed by [-]. This works because
        // MenuText emits one line per visible row.
        string[] Splits = strValueContainer.Split('\n');
        Splits[g_iCurrentRow] = "[FF9933]" + Splits[g_iCurrentRow] + "[-]";
        string strTmp = string.Empty;
        for (int i = 0; i < Splits.Length; i++)
        {
            strTmp += Splits[i];
            strTmp += "\n";
        }
        Menu_entContainer2.text = strTmp;

        strValueContainer = Menu_entValue2.text;
        Splits = strValueContainer.Split('\n');
        Splits[g_iCurrentRow] = "[FF9933]" + Splits[g_iCurrentRow] + "[-]";
        strTmp = string.Empty;
        for (int i = 0; i < Splits.Length; i++)
        {
            strTmp += Splits[i];
            strTmp += "\n";
        }
        Menu_entValue2.text = strTmp;

        // Make Add and Sub button high or low with current move.
        if (mObjButtonAdd.transform.position.y != Menu_entHotBox.transform.position.y)
        {
            mObjButtonAdd.transform.position = new Vector3(Menu_entHotBox.transform.position.x + Menu_entHotBox.transform.localScale.x / 2 + mObjButtonAdd.transform.localScale.x / 2, Menu_entHotBox.transform.position.y, Menu_entHotBox.transform.position.z);
            mObjButtonSub.transform.position = new Vector3(Menu_entHotBox.transform.position.x - Menu_entHotBox.transform.localScale.x / 2 - mObjButtonSub.transform.localScale.x / 2, Menu_entHotBox.transform.position.y, Menu_entHotBox.transform.position.z);
        }

        // Left Right Arrow change of value.
        if (MessageManager.instance.WaitMessage("KeyLeftArrow"))
        {
            // Left gives -1 and right gives 1; when both arrive in one frame, right wins. Without
            // either, iKeyValue keeps its sentinel and no row action runs below.
            iKeyValue = -1;
        }
        if (MessageManager.instance.WaitMessage("KeyRightArrow"))
        {
            iKeyValue = 1;
        }


        // OK, ESC
        if (iKeyValue > -2)
        {
            // Acts on the selected row by its type. For rows that are not values, either arrow
            // counts as OK.
            switch (Menu_Main_Array[iCurrentArrayRow].type)
            {
                case "GameMode_navigate":
                case "navigate":
                    // navigate enters the level in jump.x at row 0, after saving the current row
                    // for back. GameMode_navigate also marks the settings for saving on exit.
                    stack_g_iCurrentRow.Push(g_iCurrentRow);
                    if (Menu_Main_Array[iCurrentArrayRow].Text_Item.Contains("Setting"))
                    {
                        Menu_entContainer2.transform.localPosition = new Vector3(-100, 0, 0);
                    }
                    Menu_entInputTip.SetActive(false);
                    Menu_entInputTip2.gameObject.SetActive(false);
                    if (Menu_Main_Array[iCurrentArrayRow].type.Equals("GameMode_navigate"))
                    {
                        mbSaveSettings = true;
                        UnityEngine.Debug.Log("Save");
                    }
                    g_iCurrentRow = 0;
                    if (iMenueLevel <= 0)
                    {
                        iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                    }
                    else
                    {
                        iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                        Menu_entContainer2.transform.localPosition = new Vector3(0, 0, 0);
                    }
                    if (iMenueLevel > 0)
                    {
                        Menu_entTitle.GetComponent<TextMesh>().text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                        Menu_entTitle2.text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    }
                    else
                    {
                        Menu_entTitle.GetComponent<TextMesh>().text = mStrMainMenu[GlobalSetting.iLanguage];
                        Menu_entTitle2.text = mStrMainMenu[GlobalSetting.iLanguage];
                    }
                    // Value column offset: 500 on level 1 and 235 elsewhere.
                    if (iMenueLevel == 1)
                    {
                        Menu_entValue2.transform.localPosition = new Vector3(500, 0, 0);
                    }
                    else
                    {
                        Menu_entValue2.transform.localPosition = new Vector3(235, 0, 0);
                    }
                    break;
                case "back":
                    Menu_entInputTip2.gameObject.SetActive(false);
                    // back returns to jump.x and restores the row saved by the matching navigate.
                    // Pop throws on an empty stack.
                    iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                    g_iCurrentRow = stack_g_iCurrentRow.Pop();
                    if (iMenueLevel == 0)
                    {
                        Menu_entContainer2.transform.localPosition = new Vector3(0, 0, 0);
                    }
                    break;
                case "UI Config":
                    // UI Config. A numeric OtherValue list steps through its entries. Otherwise
                    // the value steps by one and wraps at Bound, so with Bound (0, 9), nine plus
                    // one gives 0 and zero minus one gives 9.
                    if (IsDigital(Menu_Main_Array[iCurrentArrayRow].OtherValue))
                    {
                        Menu_Main_Array[iCurrentArrayRow].Value = GetIrregularValue(Menu_Main_Array[iCurrentArrayRow].OtherValue, Menu_Main_Array[iCurrentArrayRow].Value, iKeyValue);
                    }
                    else
                    {
                        Menu_Main_Array[iCurrentArrayRow].Value += iKeyValue;
                        if (Menu_Main_Array[iCurrentArrayRow].Value < Menu_Main_Array[iCurrentArrayRow].Bound.x)
                        {
                            Menu_Main_Array[iCurrentArrayRow].Value = (int)Menu_Main_Array[iCurrentArrayRow].Bound.y;
                        }
                        else if (Menu_Main_Array[iCurrentArrayRow].Value > Menu_Main_Array[iCurrentArrayRow].Bound.y)
                        {
                            Menu_Main_Array[iCurrentArrayRow].Value = (int)Menu_Main_Array[iCurrentArrayRow].Bound.x;
                        }
                    }

                    if (OnMenuItemChangeEvent != null)
                    {
                        OnMenuItemChangeEvent(iCurrentArrayRow);
                    }
                    break;
                case "InputTest":
                    // InputTest shows the live inputs of the Level 2 rows. It stays inside this
                    // coroutine, yielding each frame, until M is pressed or the selected row is
                    // neither an InputTest row nor a Back row.
                    Menu_entContainer2.transform.localPosition = new Vector3(-100, 0, 0);
                    Menu_entTitle.GetComponent<TextMesh>().text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    Menu_entTitle2.text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    Menu_entInputTip.GetComponent<TextMesh>().text = mStrPressTestButtontoexit[GlobalSetting.iLanguage];
                    Menu_entInputTip.SetActive(true);
                    // Movement stays allowed, so MenuText keeps redrawing and starting
                    // ItemSelection on each frame while the loop below runs.
                    g_iCanMoveItem = 1;
                    m_fValueRightX = m_fInputTestRightX;
                    g_iLastMenuRow = g_iCurrentRow;
                    iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;

                    #region INITIAL FOR OTHER INPUT

                    int iOI_iTotalRow = 0;
                    for (int i = 0; i < Menu_Main_Array.Length; i++)
                    {
                        if (Menu_Main_Array[i].Level == 2)
                        {
                            iOI_iTotalRow++;
                        }
                    }
                    if (g_fInputDisplayTime == null)
                    {
                        g_fInputDisplayTime = new float[iOI_iTotalRow];
                    }
                    // Input rows are counted as Level 2 rows but read from the first row of the
                    // jump.x level. Those rows must therefore be contiguous and start there.
                    int iOI_iStart = GetStartRow((int)Menu_Main_Array[iCurrentArrayRow].jump.x);
                    mObjMenuTip.SetActive(false);

                    #endregion

                    while (iMenueLevel != 0)
                    {
                        // On level 2 the selection is pinned to the last input row.
                        if (iMenueLevel == 2)
                        {
                            g_iCurrentRow = iOI_iTotalRow - 1;
                        }
                        if (MessageManager.instance.WaitMessage("KeyM"))
                        {
                            iMenueLevel = 0;
                            g_iCanMoveItem = 1;
                            Menu_entHotBox.SetActive(true);
                            Menu_entInputTip.SetActive(false);
                            Menu_entInputTip2.gameObject.SetActive(false);
                            Menu_entTitle.GetComponent<TextMesh>().text = mStrMainMenu[GlobalSetting.iLanguage];
                            Menu_entTitle2.text = mStrMainMenu[GlobalSetting.iLanguage];
                            iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                            g_iCurrentRow = g_iLastMenuRow;
                            Menu_entContainer2.transform.localPosition = new Vector3(0, 0, 0);
                            break;
                        }

                        // iCurrentArrayRow is rewritten by each frame's ItemSelection, so this
                        // check sees the row selected on the current frame.
                        if (Menu_Main_Array[iCurrentArrayRow].type != "InputTest" && !Menu_Main_Array[iCurrentArrayRow].Text_Item.Contains("Back"))
                        {
                            break;
                        }

                        for (int i = 0; i < iOI_iTotalRow; i++)
                        {
                            g_fInputDisplayTime[i] += Time.deltaTime;
                            int iInputValue = Framework_UART_Manager.instance.GetData_Initial(Menu_Main_Array[i + iOI_iStart].strValueID);
                            // A row takes a new raw input value only when it differs from the
                            // shown one and at least 0.5 seconds have passed since its last
                            // change. Fast toggles therefore show at most twice a second per row.
                            if (iInputValue != Menu_Main_Array[i + iOI_iStart].Value && g_fInputDisplayTime[i] > 0.5f)
                            {
                                Menu_Main_Array[i + iOI_iStart].Value = iInputValue;
                                g_fInputDisplayTime[i] = 0;
                            }
                        }

                        yield return 0;
                    }
                    m_fValueRightX = m_fRightX;
                    break;
                case "Speaker":
                case "Command":
                    g_iCanMoveItem = 0;
                    // Command sends OnCommand as name_value pairs to board 0: "Lamp_1_Motor_0"
                    // sets Lamp to 1 and Motor to 0. An unpaired last element is skipped, and
                    // int.Parse throws on a non-numeric value. Speaker instead plays OnCommand as
                    // a sound.
                    if (Menu_Main_Array[iCurrentArrayRow].type.Equals("Command"))
                    {
                        string[] strOnComs;
                        strOnComs = Menu_Main_Array[iCurrentArrayRow].OnCommand.Split('_');
                        for (int i = 0; i < strOnComs.Length - 1; i += 2)
                        {
                            Framework_UART_Manager.instance.SetData(strOnComs[i], int.Parse(strOnComs[i + 1]), 0);
                        }
                    }
                    else
                    {
                        DRAVALIX_SoundManage.PlaySoundInstance("DRAVALIX_SoundTest",
                                                Menu_Main_Array[iCurrentArrayRow].OnCommand,
                                                1);
                    }
                    // Blinks the highlight bar four times, 0.8 seconds in all, before the off
                    // commands are sent.
                    for (int i = 0; i < 4; i++)
                    {
                        Menu_entHotBox.SetActive(false); yield return new WaitForSeconds(0.1f);
                        Menu_entHotBox.SetActive(true); yield return new WaitForSeconds(0.1f);
                    }

                    if (Menu_Main_Array[iCurrentArrayRow].type.Equals("Command"))
                    {
                        string[] strOffComs;
                        strOffComs = Menu_Main_Array[iCurrentArrayRow].OffCommand.Split('_');
                        for (int i = 0; i < strOffComs.Length - 1; i += 2)
                        {
                            Framework_UART_Manager.instance.SetData(strOffComs[i], int.Parse(strOffComs[i + 1]), 0);
                        }
                    }

                    g_iCanMoveItem = 1;
                    break;
                case "GameReset":
                    g_iCanMoveItem = 0;
                    // The yes/no dialog gets the row's language-0 text as its section.
                    // GameReset_Routine restores movement after either answer.
                    Framework_Menu_YesNo.mStrYesNoSection = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, 0);
                    Menu_entYesNoRoot.SetActive(true);
                    StartCoroutine(GameReset_Routine());
                    break;
                case "Language":
                    // Cycles through as many languages as MainMenu has entries. The choice is
                    // saved, and the player restarted, on Back to game.
                    GlobalSetting.iLanguage += iKeyValue;
                    if (GlobalSetting.iLanguage >= mStrMainMenu.Length)
                    {
                        GlobalSetting.iLanguage = 0;
                    }
                    else if (GlobalSetting.iLanguage < 0)
                    {
                        GlobalSetting.iLanguage = mStrMainMenu.Length - 1;
                    }

                    // Menu Title
                    Menu_entTitle.GetComponent<TextMesh>().text = mStrMainMenu[GlobalSetting.iLanguage];
                    Menu_entTitle2.text = mStrMainMenu[GlobalSetting.iLanguage];

                    Menu_entVersion.GetComponent<TextMesh>().text = g_strProjectName[GlobalSetting.iLanguage] + g_strVer;
                    Menu_entVersion2.text = g_strProjectName[GlobalSetting.iLanguage] + g_strVer;

                    mObjMenuTipTitle.GetComponent<TextMesh>().text = mStrTipTitle[GlobalSetting.iLanguage];
                    break;
                case "Time Setting":
                    Menu_entContainer2.transform.localPosition = new Vector3(-100, 0, 0);
                    Menu_entTitle.GetComponent<TextMesh>().text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    Menu_entTitle2.text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    g_iLastMenuRow = g_iCurrentRow;
                    iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                    // Time Setting enters jump.x with the row from jump.y. It fills the first six
                    // rows of level 5 with the current year, month, day, hour, minute and second,
                    // in that order.
                    g_iCurrentRow = (int)Menu_Main_Array[iCurrentArrayRow].jump.y;
                    int iTimeSettingStart = GetStartRow(5);
                    int iIndexTime = 0;
                    Menu_Main_Array[iIndexTime + iTimeSettingStart].Value = System.DateTime.Now.Year; iIndexTime++;
                    Menu_Main_Array[iIndexTime + iTimeSettingStart].Value = System.DateTime.Now.Month; iIndexTime++;
                    Menu_Main_Array[iIndexTime + iTimeSettingStart].Value = System.DateTime.Now.Day; iIndexTime++;
                    Menu_Main_Array[iIndexTime + iTimeSettingStart].Value = System.DateTime.Now.Hour; iIndexTime++;
                    Menu_Main_Array[iIndexTime + iTimeSettingStart].Value = System.DateTime.Now.Minute; iIndexTime++;
                    Menu_Main_Array[iIndexTime + iTimeSettingStart].Value = System.DateTime.Now.Second; iIndexTime++;
                    break;
                case "Date_navigate":
                    Menu_entContainer2.transform.localPosition = new Vector3(0, 0, 0);
                    iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                    g_iCurrentRow = g_iLastMenuRow;
                    // Date_navigate sends those six level-5 values to the system clock in the same
                    // order and returns to the row saved on entry.
                    int iConfigStart = GetStartRow(5);
                    Framework_Call_JNI.SetLocalTime((int)Menu_Main_Array[iConfigStart + 0].Value, (int)Menu_Main_Array[iConfigStart + 1].Value, (int)Menu_Main_Array[iConfigStart + 2].Value, (int)Menu_Main_Array[iConfigStart + 3].Value, (int)Menu_Main_Array[iConfigStart + 4].Value, (int)Menu_Main_Array[iConfigStart + 5].Value);
                    Menu_entTitle.GetComponent<TextMesh>().text = mStrMainMenu[GlobalSetting.iLanguage];
                    Menu_entTitle2.text = mStrMainMenu[GlobalSetting.iLanguage];
                    break;
                case "PC information":
                    Menu_entContainer2.transform.localPosition = new Vector3(-200, 0, 0);
                    // Integer division of width by height is 0 only when the screen is taller than
                    // it is wide. That portrait case shrinks the fonts to 18; landscape moves the
                    // two columns apart instead.
                    if ((Screen.width / Screen.height) * 1 == 0)
                    {
                        Menu_entContainer2.fontSize = 18;
                        Menu_entValue2.fontSize = 18;
                    }
                    else
                    {
                        Menu_entContainer2.transform.localPosition = new Vector3(-320, 0, 0);
                        Menu_entValue2.transform.localPosition = new Vector3(320, 0, 0);
                    }
                    if (GlobalSetting.iLanguage == 0)
                    {
                        Menu_entInputTip2.transform.localPosition = new Vector3(300, 320, 0);
                    }
                    else
                    {
                        Menu_entInputTip2.transform.localPosition = new Vector3(200, 320, 0);
                    }
                    Menu_entTitle.GetComponent<TextMesh>().text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    Menu_entTitle2.text = GetTrueStringValue(Menu_Main_Array[iCurrentArrayRow].Text_Item, GlobalSetting.iLanguage);
                    Menu_entInputTip.GetComponent<TextMesh>().text = mStrPressTestButtontoexit[GlobalSetting.iLanguage];
                    Menu_entInputTip.SetActive(true);
                    Menu_entInputTip2.gameObject.SetActive(true);
                    Menu_entInputTip2.text = mStrPressTestButtontoexit[GlobalSetting.iLanguage];
                    g_iCanMoveItem = 0;
                    Menu_entHotBox.SetActive(false);
                    iMenueLevel = (int)Menu_Main_Array[iCurrentArrayRow].jump.x;
                    int iInfoStart = GetStartRow((int)Menu_Main_Array[iCurrentArrayRow].jump.x);
                    int iInfoIndex = 0;
                    // Fills the OtherValue of the jump.x level's rows in order with CPU, OS,
                    // product, memory, monitor, resolution and version text. MenuText then shows
                    // these as label text.
                    Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = Framework_Call_JNI.getCpuName(); iInfoIndex++;
                    Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = Framework_Call_JNI.getOs(); iInfoIndex++;
                    Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = Framework_Call_JNI.getProuduct(); iInfoIndex++;
                    Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = Framework_Call_JNI.getTotalMemory2(); iInfoIndex++;
                    Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = IniConfig.ReadString("Monitor", "Monitor", "Error", GlobalSetting.strConfigReadOnlyPath); iInfoIndex++;
                    // The resolution is wrapped in color markup when the aspect ratio is exactly
                    // 16:9 but the width is not 1280, or exactly 9:16 but the width is not 720.
                    if ((((float)Screen.width / Screen.height) * 1) == (16f / 9) && Screen.width != 1280 || (((float)Screen.width / Screen.height) * 1) == (9f / 16) && Screen.width != 720)
                    {
                        Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = "[FF0000]" + Screen.width + "X" + Screen.height + "[-]";
                    }
                    else
                    {
                        Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = Screen.width + "X" + Screen.height;
                    }
                    iInfoIndex++;
                    Menu_Main_Array[iInfoIndex + iInfoStart].OtherValue = g_strProjectName[GlobalSetting.iLanguage] + g_strVer;
                    iInfoIndex++;

                    // Waits half a second, then polls each frame for M or either arrow to return
                    // to the main menu. On return it restores the fonts to 24 and the value offset
                    // to 235.
                    yield return new WaitForSeconds(0.5f);
                    while (true)
                    {
                        if (MessageManager.instance.WaitMessage("KeyM") || MessageManager.instance.WaitMessage("KeyLeftArrow") || MessageManager.instance.WaitMessage("KeyRightArrow"))
                        {
                            iMenueLevel = 0;
                            Menu_entContainer2.transform.localPosition = new Vector3(0, 0, 0);
                            g_iCanMoveItem = 1;
                            Menu_entHotBox.SetActive(true);
                            Menu_entInputTip.SetActive(false);
                            Menu_entInputTip2.gameObject.SetActive(false);
                            Menu_entTitle.GetComponent<TextMesh>().text = mStrMainMenu[GlobalSetting.iLanguage];
                            Menu_entTitle2.text = mStrMainMenu[GlobalSetting.iLanguage];
                            Menu_entValue2.transform.localPosition = new Vector3(235, 0, 0);
                            Menu_entContainer2.fontSize = 24;
                            Menu_entValue2.fontSize = 24;
                            break;
                        }
                        else
                        {
                            yield return 0;
                        }
                    }
                    break;
                case "Bookkeeping":
                    // These three tables take over the screen in their own coroutine, which
                    // restores g_iCanMoveItem on exit. The YesNo section names which data a reset
                    // applies to.
                    g_iCanMoveItem = 0;
                    Framework_Menu_YesNo.mStrYesNoSection = "Bookkeeping";
                    StartCoroutine(Menu_Bookkeeping());
                    mObjMenuTip.SetActive(false);
                    break;
                case "DailyRecord":
                    g_iCanMoveItem = 0;
                    Framework_Menu_YesNo.mStrYesNoSection = "DailyRecord";
                    StartCoroutine(DailyRecord_Bookkeeping());
                    mObjMenuTip.SetActive(false);
                    break;
                case "GameInformation":
                    g_iCanMoveItem = 0;
                    Framework_Menu_YesNo.mStrYesNoSection = "GameInformation";
                    StartCoroutine(GameInformation_Bookkeeping());
                    mObjMenuTip.SetActive(false);
                    break;
                case "OtherTest":
                    g_iCanMoveItem = 0;
                    // Activates the child of /DRAVALIX_Framework_Other named in OtherValue. The
                    // menu waits until that child sends EndOfOtherTestMessage.
                    GameObject mObjOtherTest = GameObject.Find("/DRAVALIX_Framework_Other").transform.Find(Menu_Main_Array[iCurrentArrayRow].OtherValue).gameObject;
                    mObjOtherTest.SetActive(true);
                    mObjMenuTip.SetActive(false);
                    while (!MessageManager.instance.WaitMessage("EndOfOtherTestMessage"))
                    {
                        yield return 0;
                    }
                    iMenueLevel = 0;
                    g_iCanMoveItem = 1;
                    mObjOtherTest.SetActive(false);
                    mObjMenuTip.SetActive(true);
                    break;
                case "Back to game":
                    // Back to game takes every board out of test mode. When settings were marked
                    // for saving, it also writes them.
                    GlobalSetting.isInMenu = 0;
                    for (int i = 0; i < GlobalSetting.IOBoardCount; i++)
                    {
                        Framework_UART_Manager.instance.SetData("TestMode", 0, i);
                    }
                    if (mbSaveSettings)
                    {
                        for (int i = 0; i < Menu_Main_Array.Length; i++)
                        {
                            // For each stored row whose value differs from the saved one,
                            // ClearTotalCoinsTickets zeroes all counters and resets the boards;
                            // otherwise RestartEXE asks for a restart. The value is then copied
                            // into the settings table whether it changed or not.
                            if (Menu_Main_Array[i].strValueID.Length > 0 && Menu_Main_Array[i].Level != 2)
                            {
                                if (GlobalSetting.GetMenuSetting("Root.GameMode." + Menu_Main_Array[i].strValueID, -178) != Menu_Main_Array[i].Value)
                                {
                                    if (Menu_Main_Array[i].ClearTotalCoinsTickets)
                                    {
                                        GlobalSetting.DRAVALIX_Coins.Memset(0);
                                        StartCoroutine(ResetMcu());
                                    }
                                    else if (Menu_Main_Array[i].RestartEXE)
                                    {
                                        g_RestartExe = 1;
                                    }
                                }
                                GlobalSetting.DRAVALIX_htGameSetting["Root.GameMode." + Menu_Main_Array[i].strValueID] = Menu_Main_Array[i].Value;
                            }
                        }
                        GlobalSetting.DRAVALIX_htGameSetting["Root.Language"] = GlobalSetting.iLanguage;
                        // Rewrites the whole settings ini as one [MenuSetting] section, holding
                        // every entry of the settings table as key=value, not only the menu rows.
                        System.IO.StreamWriter sw = new System.IO.StreamWriter(GlobalSetting.strSettingPath + "DRAVALIX_htGameSetting.ini");
                        sw.WriteLine("[MenuSetting]");
                        foreach (System.Collections.DictionaryEntry de in GlobalSetting.DRAVALIX_htGameSetting)
                        {
                            sw.WriteLine(de.Key + "=" + de.Value);
                        }
                        sw.Close();

                        // Language change or a setting that needs a restart changed: restart the player.
                        if (iOld_Language != GlobalSetting.iLanguage || g_RestartExe > 0)
                        {
                            Framework_Call_JNI.ResetPlayer();
                        }
                    }
                    else if (iOld_Language != GlobalSetting.iLanguage)
                    {
                        // Without saved settings only the language is written, and the player
                        // still restarts for it.
                        IniConfig.Write("MenuSetting", "Root.Language", GlobalSetting.iLanguage, GlobalSetting.strSettingPath + "DRAVALIX_htGameSetting.ini");
                        Framework_Call_JNI.ResetPlayer();
                    }
                    if (OnMenuEvent != null)
                    {
                        OnMenuEvent(false, mbSaveSettings);
                    }
                    // Restores the listener volume from the system volume on a 0 to 10 scale: 7
                    // gives 0.7.
                    AudioListener.volume = GlobalSetting.GetSysVolume() / 10.0f;
                    DRAVALIX_SoundManage.SetAllMute(false);

                    // After one second the menu leaves the UART menu state and disables itself.
                    // The next enable runs OnEnable again from level 0.
                    yield return new WaitForSeconds(1);
                    Framework_UART_Manager.instance.EnterMenu(false);
                    this.gameObject.SetActive(false);
                    break;
            }
        }// END OF if (iKeyValue > -2)
    }

    private int GetStartRow(int iLevel)
    {
        // Returns the array index of a level's first row, or -1 when the level has no rows.
        // Callers index from the result directly, so the level must exist.
        for (int i = 0; i < Menu_Main_Array.Length; i++)
        {
            if (Menu_Main_Array[i].Level == iLevel)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reset Coins & Tickets to zero, back to default value and delete log files if the file is exit. 
    /// Mcu will be reset when coins be cleared.
    /// </summary>
    /// <returns></returns>
    private IEnumerator GameReset_Routine()
    {
        int i;
        // Polls once per frame until the dialog answers. The action depends on the row's offset
        // within its level: if the level starts at index 40 and the selected row is 43, case 3
        // runs. iCurrentArrayRow stays on that row because movement is blocked.
        while (true)
        {
            yield return 0;
            if (MessageManager.instance.WaitMessage("Menu_Confirm_Yes"))
            {
                switch (iCurrentArrayRow - GetStartRow(Menu_Main_Array[iCurrentArrayRow].Level))
                {
                    case 0:// Clear All Config & Coins & Tickets
                        // Full reset. It restores the rows from the backup, sets each to its
                        // default for the current language, and backs up and deletes every .txt in
                        // the settings folder. It also clears the coin counters, daily log and
                        // game information, then resets the boards. The new values are written at
                        // Back to game.
                        Menu_Main_ArrayBackup.CopyTo(Menu_Main_Array, 0);
                        for (i = 0; i < Menu_Main_Array.Length; i++)
                        {
                            Menu_Main_Array[i].Value = Menu_DefaultValue[i, GlobalSetting.iLanguage];
                        }
                        mbSaveSettings = true;

                        BackupDeleteFiles("DeleteAllRecord");

                        GlobalSetting.DRAVALIX_Coins.Memset(0);

                        DRAVALIX_DailyRecord.SetClearLog();

                        Framework_GameInformation.ClearInfor();

                        System.IO.DirectoryInfo Dir = new System.IO.DirectoryInfo(GlobalSetting.strSettingPath);
                        System.IO.FileInfo[] Files = Dir.GetFiles("*.txt");

                        foreach (System.IO.FileInfo item in Files)
                        {
                            System.IO.File.Delete(item.FullName);
                        }

                        StartCoroutine(ResetMcu());
                        break;
                    // Same clearing as case 0, but the menu rows are left as they are.
                    case 3: //Clear All Coins & Log files
                        BackupDeleteFiles("DeleteAllRecord");

                        GlobalSetting.DRAVALIX_Coins.Memset(0);

                        DRAVALIX_DailyRecord.SetClearLog();

                        Framework_GameInformation.ClearInfor();

                        System.IO.DirectoryInfo Dir1 = new System.IO.DirectoryInfo(GlobalSetting.strSettingPath);
                        System.IO.FileInfo[] Files1 = Dir1.GetFiles("*.txt");

                        foreach (System.IO.FileInfo item in Files1)
                        {
                            System.IO.File.Delete(item.FullName);
                        }

                       StartCoroutine(ResetMcu());

                        break;
                    case 1:// Clear Config
                        // Level 1 rows return to their defaults, each reported to listeners, and
                        // are saved at Back to game.
                        for (i = 0; i < Menu_Main_Array.Length; i++)
                        {
                            if (Menu_Main_Array[i].Level == 1)
                            {
                                Menu_Main_Array[i].Value = Menu_DefaultValue[i, GlobalSetting.iLanguage];
                                if (OnMenuItemChangeEvent != null)
                                {
                                    OnMenuItemChangeEvent(i);
                                }
                            }
                        }
                        mbSaveSettings = true;
                        break;
                    case 2: // Clear InputTest Config
                        // Level 6 rows return to their defaults, each reported to listeners.
                        for (i = 0; i < Menu_Main_Array.Length; i++)
                        {
                            if (Menu_Main_Array[i].Level == 6)
                            {
                                Menu_Main_Array[i].Value = Menu_DefaultValue[i, GlobalSetting.iLanguage];
                                if (OnMenuItemChangeEvent != null)
                                {
                                    OnMenuItemChangeEvent(i);
                                }
                            }
                        }
                        mbSaveSettings = true;
                        break;
                    case 4: // Clear Total Tickets
                        // Zeroes the ticket and rest-ticket cells of every player, then resets the
                        // boards.
                        for (i = 0; i < GlobalSetting.iTotalPlayers; i++)
                        {
                            GlobalSetting.DRAVALIX_Coins.SetCell(i, (int)GlobalSetting.E2PROM.Ticket, 0);
                            GlobalSetting.DRAVALIX_Coins.SetCell(i, (int)GlobalSetting.E2PROM.RestTickets, 0);
                        }
                        StartCoroutine(ResetMcu());
                        break;
                    case 5: //可配饰金额清零
                        for (i = 0; i < GlobalSetting.iTotalPlayers; i++)
                        {
                            // Clears column 0 and the configured ClearCoinsColumn for every
                            // player; this case does not reset the boards.
                            GlobalSetting.DRAVALIX_Coins.SetCell(i, 0, 0);
                            GlobalSetting.DRAVALIX_Coins.SetCell(i, m_iClearCoinsColumn, 0);
                        }
                        break;
                    default:
                        break;
                }
                break;
            }
            if (MessageManager.instance.WaitMessage("Menu_Confirm_No"))
            {
                break;
            }
        }
        // Reached after either yes or no, so movement returns in both cases.
        g_iCanMoveItem = 1;
    }

    /// <summary>
    /// Send Reset to MCU and wait 1 frames, and then send again back to normal.
    /// </summary>
    /// <returns></returns>
    IEnumerator ResetMcu()
    {
        // Boards are pulsed one after another. Reset is held at 1 for one frame per board, so n
        // boards take n frames.
        for (int i = 0; i < GlobalSetting.IOBoardCount; i++)
        {
            Framework_UART_Manager.instance.SetData("Reset", 1, i);
            yield return 0;
            Framework_UART_Manager.instance.SetData("Reset", 0, i);
        }
    }

    #region Function

    private bool IsDigital(string strText)
    {
        // True for strings of two or more characters made only of digits, '_', '.' and '%':
        // "1_2_5" and "10%_20%" pass, "Off_On" fails. A single character such as "5" fails, so
        // MenuText treats it as a one-label list.
        if (strText.Length <= 1)
        {
            return false;
        }
        for (int i = 0; i < strText.Length; i++)
        {
            if ((strText[i] >= '0' && strText[i] <= '9') || strText[i] == '_' || strText[i] == '.' || strText[i] == '%')
            {
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    private bool IsPercent(string strText)
    {
        // True when every '_' part contains '%': "10%_20%" passes and "10%_20" fails. An empty
        // string fails, because its single empty part has no '%'.
        string[] texts = strText.Split('_');
        int imax = texts.Length;
        for (int i = 0; i < imax; i++)
        {
            if (texts[i].Contains("%"))
            {
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    private string Percent2Float(string strText)
    {
        // Turns a percent list into fractions: "10%_25%" becomes "0.1_0.25". Each '%' becomes a
        // space, which the float parse accepts as trailing white space; a part that fails to parse
        // becomes 0.
        string[] texts = strText.Split('_');
        int imax = texts.Length;
        string strNewText = string.Empty;
        for (int i = 0; i < imax; i++)
        {
            texts[i] = texts[i].Replace("%", " ");
            float fTmp;
            float.TryParse(texts[i], out fTmp);
            fTmp /= 100.0f;
            strNewText += fTmp;
            if (i + 1 < imax)
            {
                strNewText += "_";
            }
        }
        return strNewText;
    }

    private float GetIrregularValue(string strText, float fCurValue, int inc)
    {
        // Steps through a '_' list of numbers by inc, with wrap-around. Percent lists are
        // converted to fractions first, matching how their values are stored. With "1_2_5", 2 plus
        // one step gives 5, and 5 plus one wraps to 1. A value not in the list leaves the index
        // past the end, so +1 gives the first entry and -1 the last. A part that fails to parse
        // stops the search there. Matching uses exact float equality.
        string strTmpTexts = strText;
        if (IsPercent(strText))
        {
            strTmpTexts = Percent2Float(strText);
        }
        string[] texts = strTmpTexts.Split('_');
        int imax = texts.Length;
        int iIndex = 0;
        float fTmp;
        for (iIndex = 0; iIndex < imax; iIndex++)
        {
            if (float.TryParse(texts[iIndex], out fTmp))
            {
                if (fCurValue == fTmp)
                    break;
            }
            else
            {
                break;
            }
        }

        iIndex += inc;
        if (iIndex >= imax)
        {
            iIndex = 0;
        }
        else if (iIndex < 0)
        {
            iIndex = imax - 1;
        }
        float.TryParse(texts[iIndex], out fTmp);
        return fTmp;
    }
    #endregion

    #region Bookkeeping

    /// <summary>
    /// Coin counter column cleared by reset case 5; Awake reads it from MENU ClearCoinsColumn with
    /// default 6.
    /// </summary>
    int m_iClearCoinsColumn;

    /// <summary>
    /// Table component fetched by SetBookkeepingTitle. The bookkeeping coroutines call that method
    /// first and then fill the cells.
    /// </summary>
    private Framework_Menu_Bookkeeping mBookkeepingScript;
    /// <summary>
    /// Setting Title of Bookkeeping in initial file.
    /// </summary>
    /// <param name="section"></param>
    private void SetBookkeepingTitle(string section, int iRows)
    {
        // Prepares the table for one config section. It counts ColumnName0, ColumnName1 and so on,
        // up to 32, until one is missing, and takes each title's current-language part from its
        // comma list. Literal \n becomes a line break. It then allocates iRows by column-count
        // cells with the titles in row 0; callers fill rows 1 and up.
        mBookkeepingScript = Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>();
        int i;
        // Counter Total number of ColumnName.
        int iTotalColumn = 0;
        for (i = 0; i < 32; i++)
        {
            if (IniConfig.ReadString(section, "ColumnName" + i, "EEEEE", GlobalSetting.GetConfigReadOnlyPath()).Equals("EEEEE"))//New Line
            {
                break;
            }
            else
            {
                iTotalColumn++;
            }
        }
        g_StrBookkeepingTitle = new string[iTotalColumn];
        for (i = 0; i < iTotalColumn; i++)
        {
            string[] showTitle = IniConfig.ReadString(section, "ColumnName" + i, string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',');

            g_StrBookkeepingTitle[i] = showTitle[GlobalSetting.iLanguage];
        }
        for (i = 0; i < g_StrBookkeepingTitle.Length; i++)
        {
            g_StrBookkeepingTitle[i] = g_StrBookkeepingTitle[i].Replace("\\n", "\n");
        }
        mBookkeepingScript.g_strCellText = new string[iRows, g_StrBookkeepingTitle.Length];
        for (i = 0; i < g_StrBookkeepingTitle.Length; i++)
        {
            mBookkeepingScript.g_strCellText[0, i] = g_StrBookkeepingTitle[i];
        }

        mBookkeepingScript.g_fXInterVal = IniConfig.ReadFloat(section, "XInterVal", 18f, GlobalSetting.GetConfigReadOnlyPath());

        mBookkeepingScript.g_fStartX = IniConfig.ReadFloat(section, "CellTextX", -45f, GlobalSetting.GetConfigReadOnlyPath());

        mBookkeepingScript.g_iFontSize = IniConfig.ReadInt(section, "FontSize", 40, GlobalSetting.GetConfigReadOnlyPath());
    }

    private IEnumerator Menu_Bookkeeping()
    {
        int i = 0;
        int iColumn = 0;
        float fTotalCoins = 0;
        float fTotalTickets = 0;
        // Rows are the titles, one per player and a sum row, hence the player count plus 2.
        SetBookkeepingTitle("Bookkeeping", GlobalSetting.iTotalPlayers + 2);
        string strDisplayType = IniConfig.ReadString("Bookkeeping", "Type", "CN", GlobalSetting.GetConfigReadOnlyPath());

        Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>().Title.text = IniConfig.ReadString("Bookkeeping", "Title", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',')[GlobalSetting.iLanguage];
        Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>().isBookKeeping = true;

        // Only the CN display type fills rows: player number, coins from column 2 and tickets from
        // column 3. With more than three columns it adds tickets per coin to two decimals, or 0.00
        // when the player has no coins.
        if (strDisplayType == "CN")
        {
            for (i = 0; i < GlobalSetting.iTotalPlayers; i++)
            {
                fTotalCoins += GlobalSetting.DRAVALIX_Coins.GetCell(i, 2);
                fTotalTickets += GlobalSetting.DRAVALIX_Coins.GetCell(i, 3);

                iColumn = 0;
                mBookkeepingScript.g_strCellText[i + 1, iColumn++] = (i + 1).ToString();
                mBookkeepingScript.g_strCellText[i + 1, iColumn++] = GlobalSetting.DRAVALIX_Coins.GetCell(i, 2).ToString();
                if (mBookkeepingScript.g_strCellText.GetLength(1) > 2)
                {
                    mBookkeepingScript.g_strCellText[i + 1, iColumn++] = GlobalSetting.DRAVALIX_Coins.GetCell(i, 3).ToString();
                    if (mBookkeepingScript.g_strCellText.GetLength(1) > 3 && GlobalSetting.DRAVALIX_Coins.GetCell(i, 2) > 0)
                    {
                        mBookkeepingScript.g_strCellText[i + 1, iColumn++] = string.Format("{0:0.00}", GlobalSetting.DRAVALIX_Coins.GetCell(i, 3) / GlobalSetting.DRAVALIX_Coins.GetCell(i, 2));
                    }
                    else if (mBookkeepingScript.g_strCellText.GetLength(1) > 3)
                    {
                        mBookkeepingScript.g_strCellText[i + 1, iColumn++] = "0.00";
                    }
                }
            }
        }

        // The sum row follows the last player and appears only with more than one player. With 200
        // coins and 350 tickets in total, it shows 1.75.
        if (GlobalSetting.iTotalPlayers > 1 && strDisplayType == "CN")
        {
            string[] strSumTitles = IniConfig.ReadString("Bookkeeping", "Sum", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',');
            iColumn = 0;
            mBookkeepingScript.g_strCellText[i + 1, iColumn++] = strSumTitles[GlobalSetting.iLanguage];
            mBookkeepingScript.g_strCellText[i + 1, iColumn++] = fTotalCoins.ToString();
            if (mBookkeepingScript.g_strCellText.GetLength(1) > 2)
            {
                mBookkeepingScript.g_strCellText[i + 1, iColumn++] = fTotalTickets.ToString();
                if (mBookkeepingScript.g_strCellText.GetLength(1) > 3 && fTotalCoins > 0)
                {
                    mBookkeepingScript.g_strCellText[i + 1, iColumn++] = string.Format("{0:0.00}", fTotalTickets / fTotalCoins);
                }
                else if (mBookkeepingScript.g_strCellText.GetLength(1) > 3)
                {
                    mBookkeepingScript.g_strCellText[i + 1, iColumn++] = "0.00";
                }
            }
        }
        Menu_entBookkeeping.SetActive(true);
        // Waits for the table to close. If it reports a reset, the coin files are copied to the
        // log folder before all counters are zeroed. Movement returns either way.
        while (true)
        {
            yield return 0;
            if (MessageManager.instance.WaitMessage("Menu_ObjectLoad_Exit"))
            {
                if (mBookkeepingScript.g_isReset > 0)
                {
                    BackupDeleteFiles("Bookkeeping");
                    GlobalSetting.DRAVALIX_Coins.Memset(0);
                }
                g_iCanMoveItem = 1;
                break;
            }
        }

    }

    private IEnumerator DailyRecord_Bookkeeping()
    {
        
        Array2DString_Manager array2D_Daily = new Array2DString_Manager();
        Array2DString_Manager array2D_Daily_Droped = new Array2DString_Manager();
        System.Collections.ArrayList fileNameList = new System.Collections.ArrayList();
        System.IO.DirectoryInfo Dir = new System.IO.DirectoryInfo(GlobalSetting.strSettingPath);

        // Collects daily counter rows from the settings folder until at least mShowTotalLines rows
        // are held (default 90). Whole files are added, so the count can pass the limit.
        mShowTotalLines = IniConfig.ReadInt("DailyRecord", "ShowTotalLine", 90, GlobalSetting.GetConfigReadOnlyPath());

        Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>().Title.text = IniConfig.ReadString("DailyRecord", "Title", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',')[GlobalSetting.iLanguage];
        Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>().isBookKeeping = false;

        int tmpTotalColumnNumber = 0;
        for (int i = 0; i < 32; i++)
        {
            if (IniConfig.ReadString("DailyRecord", "ColumnName" + i, "EEEEE", GlobalSetting.GetConfigReadOnlyPath()).Equals("EEEEE"))//New Line
            {
                break;
            }
            else
            {
                tmpTotalColumnNumber++;
            }
        }

        // Get all files.
        array2D_Daily_Droped.Init(0, tmpTotalColumnNumber);
        System.IO.FileInfo[] Files = Dir.GetFiles("DRAVALIX_Counter_EachDay_Coins_*.txt");

        foreach (System.IO.FileInfo item in Files)
        {
            fileNameList.Add(item.Name);
        }

        // Sorting then reversing gives the file names in descending order.
        fileNameList.Sort();
        fileNameList.Reverse();

        for (int i = 0; i < fileNameList.Count; i++)
        {
            string strFileName;
            strFileName = fileNameList[i] as string;
            string strFileNamePart;
            // Files are grouped by their first 34 characters. When the next name shares that
            // prefix, the next file is tried instead of this one, and the loop skips past both.
            // This file is loaded only when the next one is missing, fails to load or is not
            // valid. A file is valid when cell (0,0) contains '-' and cell (0,2) contains ':'.
            strFileNamePart = strFileName.Substring(0, 34);
            int iLoadNow = 0;
            if (i + 1 < fileNameList.Count)
            {
                string strFileNamePart1;
                strFileNamePart1 = (string)fileNameList[i + 1];
                if (strFileNamePart1.Contains(strFileNamePart))
                {
                    i++;
                    array2D_Daily.Clear();
                    if (array2D_Daily.ArrayLoad(strFileNamePart1, true))
                    {
                        if (array2D_Daily.GetCell(0, 0).Contains("-") && array2D_Daily.GetCell(0, 2).Contains(":"))
                        {
                            array2D_Daily_Droped.Concat(array2D_Daily);
                        }
                        else
                        {
                            iLoadNow = 1;//Load now
                        }
                    }
                    else
                    {
                        iLoadNow = 1;//Load now
                    }
                }
                else
                {
                    iLoadNow = 1;//Load now
                }
            }
            else
            {
                iLoadNow = 1;//Load now
            }

            if (iLoadNow > 0)
            {
                array2D_Daily.Clear();
                if (array2D_Daily.ArrayLoad(strFileName, true))
                {
                    if (array2D_Daily.GetCell(0, 0).Contains("-") && array2D_Daily.GetCell(0, 2).Contains(":"))
                    {
                        array2D_Daily_Droped.Concat(array2D_Daily);
                    }
                }
            }

            if (array2D_Daily_Droped.iRowCount >= mShowTotalLines)
            {
                break;
            }

        }
        // One extra row holds the titles.
        SetBookkeepingTitle("DailyRecord", array2D_Daily_Droped.iRowCount + 1);

        //Set Array Order
        Array2DString_Manager array2D_Daily_Copy;
        array2D_Daily_Copy = new Array2DString_Manager();
        array2D_Daily_Copy.Init(array2D_Daily_Droped.iRowCount, array2D_Daily_Droped.iColumnCount);
        array2D_Daily_Copy.Copy(array2D_Daily_Droped);
        // Reverses the row order so the rows collected last come first.
        for (int i = 0; i < array2D_Daily_Droped.iRowCount; i++)
        {
            for (int j = 0; j < array2D_Daily_Droped.iColumnCount; j++)
            {
                array2D_Daily_Droped.SetCell(i, j, array2D_Daily_Copy.GetCell(array2D_Daily_Droped.iRowCount - 1 - i, j));
            }
        }

        //Show
        for (int i = 0; i < array2D_Daily_Droped.iRowCount; i++)
        {
            for (int j = 0; j < array2D_Daily_Droped.iColumnCount; j++)
            {
                if (string.IsNullOrEmpty(array2D_Daily_Droped.GetCell(i, j)))
                {
                    continue;
                }
                // A cell containing '_' holds per-language parts and shows the current language's
                // part; empty cells stay blank.
                if (array2D_Daily_Droped.GetCell(i, j).Contains("_"))
                {
                    string[] strTitle = array2D_Daily_Droped.GetCell(i, j).Split('_');
                    mBookkeepingScript.g_strCellText[i + 1, j] = strTitle[GlobalSetting.iLanguage];
                }
                else
                {
                    mBookkeepingScript.g_strCellText[i + 1, j] = array2D_Daily_Droped.GetCell(i, j);
                }
            }
        }
        Menu_entBookkeeping.SetActive(true);
        while (true)
        {
            yield return 0;
            if (MessageManager.instance.WaitMessage("Menu_ObjectLoad_Exit"))
            {
                if (mBookkeepingScript.g_isReset > 0)
                {
                    // A reset copies the daily files to the log folder, clears the daily log and
                    // then deletes those files.
                    BackupDeleteFiles("DailyRecord");
                    DRAVALIX_DailyRecord.SetClearLog();
                    Dir = new System.IO.DirectoryInfo(GlobalSetting.strSettingPath);
                    foreach (System.IO.FileInfo item in Dir.GetFiles("DRAVALIX_Counter_EachDay_Coins_*.txt"))
                    {
                        System.IO.File.Delete(item.FullName);
                    }
                }
                g_iCanMoveItem = 1;
                break;
            }
        }

    }

    private IEnumerator GameInformation_Bookkeeping()
    {
        Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>().Title.text = IniConfig.ReadString("GameInformation", "Title", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(',')[GlobalSetting.iLanguage];

        Array2DString_Manager array2D_Information = new Array2DString_Manager();
        Menu_entBookkeeping.GetComponent<Framework_Menu_Bookkeeping>().isBookKeeping = false;
        // Loads the statistics table, falling back to its backup file. When both fail the row
        // count is 0 and the table shows titles only.
        if (!array2D_Information.ArrayLoad("DRAVALIX_Statistic.txt", true))
        {
            array2D_Information = new Array2DString_Manager();
            if (!array2D_Information.ArrayLoad("DRAVALIX_StatisticBackup.txt", true))
            {
                array2D_Information.iRowCount = 0;
            }

        }
        SetBookkeepingTitle("GameInformation", array2D_Information.iRowCount + 1);
        for (int i = 0; i < array2D_Information.iRowCount; i++)
        {
            for (int j = 0; j < array2D_Information.iColumnCount; j++)
            {
                if (string.IsNullOrEmpty(array2D_Information.GetCell(i, j)))
                {
                    continue;
                }
                if (array2D_Information.GetCell(i, j).Contains("_"))
                {
                    string[] strTitle = array2D_Information.GetCell(i, j).Split('_');
                    mBookkeepingScript.g_strCellText[i + 1, j] = strTitle[GlobalSetting.iLanguage];
                }
                else
                {
                    mBookkeepingScript.g_strCellText[i + 1, j] = array2D_Information.GetCell(i, j);
                }
            }
        }
        Menu_entBookkeeping.SetActive(true);
        while (true)
        {
            yield return 0;
            if (MessageManager.instance.WaitMessage("Menu_ObjectLoad_Exit"))
            {
                if (mBookkeepingScript.g_isReset > 0)
                {
                    // A reset copies the statistics files to the log folder, clears game
                    // information and then deletes the files.
                    BackupDeleteFiles("GameInformation");
                    Framework_GameInformation.ClearInfor();
                    System.IO.DirectoryInfo Dir1 = new System.IO.DirectoryInfo(GlobalSetting.strSettingPath);
                    System.IO.FileInfo[] Files1 = Dir1.GetFiles("DRAVALIX_Statistic*.txt");

                    foreach (System.IO.FileInfo item in Files1)
                    {
                        System.IO.File.Delete(item.FullName);
                    }
                }
                g_iCanMoveItem = 1;
                break;
            }
        }

    }

    private void BackupDeleteFiles(string type)
    {
        // Copies the files a reset is about to remove into a new folder under Logs, named by the
        // current time with milliseconds followed by the type. It only copies; callers do the
        // deleting. The folder is created only when at least one file matches, and an unknown type
        // copies every .txt.
        string sPath = GlobalSetting.strExeCurDirectory + "Logs/";
        if (!System.IO.Directory.Exists(sPath))
        {
            System.IO.Directory.CreateDirectory(sPath);
        }
        sPath = sPath + System.DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-") + System.DateTime.Now.Millisecond.ToString() + type;
        string sFileName;
        string searchPattern = "*.txt";
        switch (type)
        {
            case "GameInformation":
                searchPattern = "DRAVALIX_Statistic*.txt";
                break;
            case "DailyRecord":
                searchPattern = "DRAVALIX_Counter_EachDay_Coins_*.txt";
                break;
            case "Bookkeeping":
                searchPattern = "DRAVALIX_Coins*.txt";
                break;
            case "DeleteAllRecord":
                searchPattern = "*.txt";
                break;
            default:
                break;
        }
        System.IO.DirectoryInfo Dir1 = new System.IO.DirectoryInfo(GlobalSetting.strSettingPath);
        System.IO.FileInfo[] Files1 = Dir1.GetFiles(searchPattern);

        foreach (System.IO.FileInfo item in Files1)
        {
            if (!System.IO.Directory.Exists(sPath))
            {
                System.IO.Directory.CreateDirectory(sPath);
            }
            sFileName = sPath + "/" + item.Name;
            System.IO.File.Copy(item.FullName, sFileName, true);
        }
    }

    #endregion

    private void GetPayOutONOFFValue()
    {
        // Finds the last rows whose IDs contain "PayOut ON/OFF" and "PayOutValue", using index 0
        // when absent. The payout value row is shown only while the switch is 1: value 0 hides a
        // shown row and value 1 shows a hidden one. ChangeItemValue looks the row up by the exact
        // ID PayOutValue.
        int iPayOutONOFFStart = 0;
        int iPayOutValueStart = 0;
        for (int i = 0; i < Menu_Main_Array.Length; i++)
        {
            if (Menu_Main_Array[i].strValueID.Contains("PayOut ON/OFF"))
            {
                iPayOutONOFFStart = i;
            }
            if (Menu_Main_Array[i].strValueID.Contains("PayOutValue"))
            {
                iPayOutValueStart = i;
            }
        }
        if (Menu_Main_Array[iPayOutONOFFStart].Value == 0 && Menu_Main_Array[iPayOutValueStart].strItemState == "showvalue")
        {
            Hashtable hashInfo = null;
            hashInfo = new Hashtable();
            hashInfo.Add("strItemState", "hideitem");
            hashInfo.Add("type", "UI Config");
            ChangeItemValue("PayOutValue", hashInfo);
        }
        else if (Menu_Main_Array[iPayOutONOFFStart].Value == 1 && Menu_Main_Array[iPayOutValueStart].strItemState == "hideitem")
        {
            Hashtable hashInfo = null;
            hashInfo = new Hashtable();
            hashInfo.Add("strItemState", "showvalue");
            hashInfo.Add("type", "UI Config");
            ChangeItemValue("PayOutValue", hashInfo);
        }

    }

}
