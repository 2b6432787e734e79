/*
 * Holds the program's shared static state (file paths, cached settings, the per-player counter
 * grid DRAVALIX_Coins) and the functions that read or change it. Paths are built lazily on first
 * request: the setting folder comes from the Android package name, and the config, menu and
 * read-only config paths are built on top of it, with the menu folder picked by a value in
 * Config.ini. Coin and ticket functions add to fixed columns of DRAVALIX_Coins, mirror some
 * changes into DRAVALIX_ZLB.instance, and report them to DRAVALIX_DailyRecord. Menu options come
 * from the DRAVALIX_htGameSetting table, and helpers build and parse tagged signal strings.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class GlobalSetting : MonoBehaviour
{
    //调试/demo模式，使用XML当作信号给子卡读取
    public static bool bDebugMode = false;

    /// <summary>
    /// -1 means not read yet; GetLanguage and GetTotalPlayers load these from ini once and cache
    /// them.
    /// </summary>
    public static int iLanguage = -1;
    public static int iTotalPlayers = -1;
    public static int IOBoardCount = 1;

    public static int isInMenu = 0;
    /// <summary>
    /// Set by GetMenuPath from [GAMEMODE] MenuType in Config.ini, and used to pick the Menu folder.
    /// </summary>
    public static int mMenuType;

    //设置档资料存放路径
    public static string strSettingPath = null;

    //选单档放路经
    public static string strMenuPath = null;

    //配置档资料存放路径
    public static string strConfigPath = null;

    //只读配置档资料存放路径
    public static string strConfigReadOnlyPath = null;

    //记录分数情报阵列
    public static Array2DFloat_Manager DRAVALIX_Coins = null;//玩家比数,类型,静态int arr为金额||,每款机台遊戲會有不一樣

    //Service Menu 读取Ini的HashTable Key为行数值为数值
    public static System.Collections.Hashtable DRAVALIX_htGameSetting = null;

    //外部应用程序路径
    public static string strExeCurDirectory = null;

    //识别码
    public static string strBundleIdentifier = null;

    //选单用的RenderTexture
    public static RenderTexture DRAVALIX_MenuRenderTexture;

    //给Com1,Com2,MCU接收到的信号显示边框光效使用
    public static GameObject[][] DRAVALIX_UART_errorEnt = null;

    //(string xml)写入串口回传的值
    public static string DRAVALIX_UART_InputState;

    //判断SetGameStart是否需呼叫
    public static bool bCallSetGameStart = false;

    //选单接触模式Enable与mouse Input关闭
    public static bool bMenuTouchMode = false;

    //使用WebService取得的QR影像
    public static Texture2D[] QRCodeTexture;

    //使用WebService取得的UserID
    public static string[] UserID;

    //接受End Card 传回值
    public static int NetBonusNumber;

    /// <summary>
    /// PayTicketsOut counts tickets only while this is true.
    /// </summary>
    public static bool IsTicketOut;

    //DRAVALIX_Coins的栏位: Ticket待出票数, RestTickets剩余票数
    public enum E2PROM
    {
        /// <summary>
        /// Values are column indices into DRAVALIX_Coins. The code also uses plain column numbers:
        /// 0 for coins read by GetCoinIn, 2 for lifetime coins, 3 alongside Ticket in
        /// PayTicketsOut, 4 for service coins and 10 in InsertCoinsFromZLB.
        /// </summary>
        Ticket = 1,
        RestTickets = 5
    }

    //設定資料存放路徑
    public static string GetSettingPath()
    {
        // Runs once, and later calls return the cached path. Array2DFloat_Manager,
        // Array2DString_Manager and DeleteAllRecord read strSettingPath directly, so this must run
        // first; until then the managers' concatenation with null yields only the relative path.
        // GetPackageName uses Unity's Android bridge, so this needs an Android player.
        if (strSettingPath == null)
        {
            //識別碼與對應的執行遊戲路經
            strBundleIdentifier = GetPackageName();
            //取得外部應用程式路徑
            strExeCurDirectory = @"/mnt/sdcard/DRAVALIX_GameData/" + strBundleIdentifier + "/";

            //初始化存档路径
            strSettingPath = strExeCurDirectory + "Setting/";
        }

        return strSettingPath;
    }

    //獲取選單路徑
    public static string GetMenuPath()
    {
        if (strMenuPath == null)
        {
            // MenuType defaults to 0, so the menu folder is Setting/Menu0/ when the key is absent.
            mMenuType = IniConfig.ReadInt("GAMEMODE", "MenuType", 0, GetConfigPath());
            //初始化存档路径
            strMenuPath = GetSettingPath() + "Menu" + mMenuType + "/";
        }

        return strMenuPath;
    }

    //配置文件路径
    public static string GetConfigPath()
    {
        if (strConfigPath == null)
        {
            //初始化存档路径
            strConfigPath = GetSettingPath() + "Config.ini";
        }

        return strConfigPath;
    }

    //配置文件路径
    public static string GetConfigReadOnlyPath()
    {
        // The read-only config sits inside the menu folder, so it also depends on MenuType.
        if (strConfigReadOnlyPath == null)
        {
            //初始化存档路径
            strConfigReadOnlyPath = GetMenuPath() + "ConfigReadOnly.ini";
        }

        return strConfigReadOnlyPath;
    }

    //取得总玩家数
    public static int GetTotalPlayers()
    {
        // Read once from Config.ini with default 1; SetGameStart reads the cached field rather
        // than calling this getter.
        if (iTotalPlayers < 0)
        {
            iTotalPlayers = IniConfig.ReadInt("GAMEMODE", "TotalPlayers", 1, GetConfigPath());
        }

        return iTotalPlayers;
    }

    //获取机台码
    public static string GetMachineCode()
    {
        return IniConfig.ReadString("ZLB", "MachineCode", "000000", GetConfigPath());
    }

    //取得语言设定
    public static int GetLanguage()
    {
        if (iLanguage < 0)
        {
            // Language is read from its own ini file in the settings folder, not from Config.ini.
            iLanguage = IniConfig.ReadInt("MenuSetting", "Root.Language", 0, GetSettingPath() + "DRAVALIX_htGameSetting.ini");
        }

        return iLanguage;
    }

    static string[] strLangPostfix = null;

    public static string GetLangPath(string path)
    {
        if (strLangPostfix == null)
        {
            // With the default list, GetLangPath("Text") at language 1 gives "Text_CN/"; a
            // language index outside the list throws IndexOutOfRangeException.
            strLangPostfix = IniConfig.ReadString("MENU", "LangPostfix", "_EN/,_CN/,_JP/", GetConfigReadOnlyPath()).Split(',');
        }

        return path + strLangPostfix[GetLanguage()];
    }

    //解析xml信号
    public static string GetXMLValueString(string strSrc, string strSubCMD, int index)
    {
        string strValue = string.Empty;

        string strHead = "<";
        strHead += strSubCMD;
        // An index of 0 or more is appended to the tag name, so ("Coin", 0) searches "<Coin0>" and
        // "</Coin0>"; a negative index uses the bare name.
        if (index >= 0)
        {
            strHead += index;
        }
        strHead += ">";
        int iHeadIndex;

        string strRear = "<";
        strRear += "/";
        strRear += strSubCMD;
        if (index >= 0)
        {
            strRear += index;
        }
        strRear += ">";
        int iRearIndex;

        iHeadIndex = strSrc.IndexOf(strHead);
        iRearIndex = strSrc.IndexOf(strRear);

        // Only the first opening and the first closing tag are used; e.g. "<Coin0>5</Coin0>" gives
        // start 7 and length 1, so the value is "5". A missing tag returns the empty string.
        if (iHeadIndex >= 0 && iRearIndex >= 0)
        {
            int iFinalHeadIdx = iHeadIndex + strHead.Length;
            int iFinalLen = iRearIndex - iFinalHeadIdx;

            strValue = strSrc.Substring(iFinalHeadIdx, iFinalLen);
        }

        return strValue;
    }

    public static int GetXMLValueInt(string strSrc, string strSubCMD, int index)
    {
        int iRet;

        // A missing or non-numeric value returns 0, so 0 can't be told apart from a failed read.
        if (int.TryParse(GetXMLValueString(strSrc, strSubCMD, index), out iRet))
        {
            return iRet;
        }
        else
        {
            return 0;
        }
    }

    /*
	 * 格式化命令并吐出XML字串
	 * 
	 * 
	 * 吐出XML格式字串是单重括号，其中包含
	 * iIndex使用于解析字串同样命令对应不同值使用
	 * (小于0)代表不需设置Index使用
	 * 
	 */
    public static string SetXMLValue(string strSubCMD, int iValue, int iIndex = -1)
    {
        string strHead = "<";
        strHead += strSubCMD;
        if (iIndex >= 0)
        {
            strHead += iIndex;
        }
        strHead += ">";
        strHead += iValue;

        string strRear = "<";
        strRear += "/";
        strRear += strSubCMD;
        if (iIndex >= 0)
        {
            strRear += iIndex;
        }
        strRear += ">";

        // Example: ("Coin", 5, 0) gives "<Coin0>5</Coin0>", which GetXMLValueInt with "Coin" and 0
        // reads back as 5.
        return strHead + strRear;
    }

    //解析MCU_CRC信号
    public static string GetMCUValueString(string strSrc, string strSubCMD, int index)
    {
        string strValue = string.Empty;

        int iHeadIndex = 0;
        int iRearIndex = 0;

        if (index > -1)
        {
            strSubCMD += index;
        }
        // The value starts one character after strSubCMD begins and ends before the next '_' found
        // past the command; e.g. "A123_B45_" with "A" and index -1 gives head 1 and '_' at 4, so
        // the value is "123". With no later '_', the end is the last character's position, so that
        // character is left out.
        iHeadIndex = strSrc.IndexOf(strSubCMD);
        iHeadIndex++;
        iRearIndex = strSrc.IndexOf("_", iHeadIndex + strSubCMD.Length + 1);

        if (iRearIndex == -1)
        {
            iRearIndex = strSrc.Length - 1;
        }

        if (iRearIndex > iHeadIndex)
        {
            strValue = strSrc.Substring(iHeadIndex, iRearIndex - iHeadIndex);
        }

        return strValue;
    }

    public static int GetMCUValueInt(string strSrc, string strSubCMD, int index)
    {
        int iRet;

        // Same rule as GetXMLValueInt: 0 on any failed read.
        if (int.TryParse(GetMCUValueString(strSrc, strSubCMD, index), out iRet))
        {
            return iRet;
        }
        else
        {
            return 0;
        }
    }

    //投币计数
    public static void InsertCoins(int pcIndex, int iValue)
    {
        // Adds to column 0, which GetCoinIn reads and SubCoinIn reduces, and to column 2, which
        // GetTotalCoinIn reads; DRAVALIX_Coins must be loaded and have a row for pcIndex.
        DRAVALIX_Coins.AddCell(pcIndex, 0, iValue);//投币记录
        DRAVALIX_Coins.AddCell(pcIndex, 2, iValue);//总计投币记录
        if (DRAVALIX_ZLB.instance != null)
        {
            // Every collect entry for this player with Tag 104 and Type 1 is replaced by a copy
            // whose Number is raised by iValue; the loop does not stop at the first match. Skipped
            // when DRAVALIX_ZLB.instance is null.
            for (int i = 0; i < DRAVALIX_ZLB.instance.CollectList.Count; i++)
            {
                if (DRAVALIX_ZLB.instance.CollectList[i].PlayerIndex == pcIndex)
                {
                    if (DRAVALIX_ZLB.instance.CollectList[i].Tag == 104)
                    {
                        if (DRAVALIX_ZLB.instance.CollectList[i].Type == 1)
                        {
                            DRAVALIX_ZLB.instance.CollectList[i] = new CollectType
                            {
                                PlayerIndex = (byte)pcIndex,
                                Tag = DRAVALIX_ZLB.instance.CollectList[i].Tag,
                                Number = DRAVALIX_ZLB.instance.CollectList[i].Number + iValue,
                                Type = 1
                            };
                        }
                    }
                }
            }
        }

        DRAVALIX_DailyRecord.SetCoin(iValue);//记录投币次数
    }

    //投币计数
    public static void InsertCoinsFromZLB(int pcIndex, int iValue)
    {
        DRAVALIX_Coins.AddCell(pcIndex, 0, iValue);//投币记录
        DRAVALIX_Coins.AddCell(pcIndex, 2, iValue);//总计投币记录
        // Also adds to column 10, and unlike InsertCoins leaves the collect list unchanged.
        DRAVALIX_Coins.AddCell(pcIndex, 10, iValue);//投币记录

        // The daily record update is passed to Loom.QueueOnMainThread as a lambda instead of being
        // called here.
        Loom.QueueOnMainThread(() =>
        {
            DRAVALIX_DailyRecord.SetCoin(iValue);//记录投币次数
        });
    }

    //服务投币计数
    public static void InsertServerCoin(int pcIndex)
    {
        // Each call adds exactly one, to columns 0 and 4; the matching collect entries are those
        // with Tag 104 and Type 4.
        DRAVALIX_Coins.AddCell(pcIndex, 0, 1);//总计投币记录
        DRAVALIX_Coins.AddCell(pcIndex, 4, 1);//服务投币记录
        if (DRAVALIX_ZLB.instance != null)
        {
            for (int i = 0; i < DRAVALIX_ZLB.instance.CollectList.Count; i++)
            {
                if (DRAVALIX_ZLB.instance.CollectList[i].PlayerIndex == pcIndex)
                {
                    if (DRAVALIX_ZLB.instance.CollectList[i].Tag == 104)
                    {
                        if (DRAVALIX_ZLB.instance.CollectList[i].Type == 4)
                        {
                            DRAVALIX_ZLB.instance.CollectList[i] = new CollectType
                            {
                                PlayerIndex = (byte)pcIndex,
                                Tag = DRAVALIX_ZLB.instance.CollectList[i].Tag,
                                Number = DRAVALIX_ZLB.instance.CollectList[i].Number + 1,
                                Type = 4
                            };
                        }
                    }
                }
            }
        }

        DRAVALIX_DailyRecord.SetServerCoin(1);//记录投币次数
    }

    //取得每个玩家投币总数
    public static int GetCoinIn(int pcIndex)
    {
        // The cast truncates the stored float toward zero.
        return (int)DRAVALIX_Coins.GetCell(pcIndex, 0);
    }

    //扣掉每个玩家的投币总数
    public static int SubCoinIn(int pcIndex, int Coins)
    {
        // Coins converts to float; the result is SubCell's constant 1, not a count, and nothing
        // stops column 0 from going below zero.
        return DRAVALIX_Coins.SubCell(pcIndex, 0, Coins);
    }

    //取得每个玩家历史投币总数
    public static int GetTotalCoinIn(int pcIndex)
    {
        return (int)DRAVALIX_Coins.GetCell(pcIndex, 2);
    }

    //取得每个玩家剩余彩金票数
    public static int GetRestTickets(int pcIndex)
    {
        return (int)DRAVALIX_Coins.GetCell(pcIndex, (int)E2PROM.RestTickets);
    }

    //删除游戏中和相同目录下的文件
    public static void DeleteAllRecord()
    {
        // Zeroes only the in-memory grid; the .txt files are then deleted from the settings folder
        // itself, since GetFiles here does not look in subfolders.
        DRAVALIX_Coins.Memset(0);

        DRAVALIX_DailyRecord.SetClearLog();
        Framework_GameInformation.ClearInfor();

        //删除setting下所有的txt文件
        DirectoryInfo dir = new DirectoryInfo(strSettingPath);
        foreach (FileInfo file in dir.GetFiles("*.txt"))
        {
            File.Delete(file.FullName);
        }
    }

    /// <summary>
    /// 暫停流程
    /// </summary>
    public static void PausePlayer()
    {
        //忽略编辑器，否则暂停游戏时没办法使用功能键
        if (!Application.isEditor)
        {
            // Switches between stopped and normal speed; any scale below 1, such as 0.5, becomes
            // 1. Skipped in the editor.
            if (Time.timeScale >= 1.0F)
            {
                Time.timeScale = 0.0F;
            }
            else
            {
                Time.timeScale = 1.0F;
            }
        }
    }


    //彩蛋Ticket出票动作
    public static void PayTicketsOut(int pcIndex, int iValue)
    {
        //有开启彩蛋模组
        if (IsTicketOut)
        {
            // Adds the same amount to columns 1 (Ticket), 3 and 5 (RestTickets).
            DRAVALIX_Coins.AddCell(pcIndex, (int)E2PROM.Ticket, iValue);//彩蛋出票
            DRAVALIX_Coins.AddCell(pcIndex, 3, iValue);//彩蛋出票
            DRAVALIX_Coins.AddCell(pcIndex, (int)E2PROM.RestTickets, iValue);//彩蛋出票
            DRAVALIX_DailyRecord.SetTicket(iValue);

            if (DRAVALIX_ZLB.instance != null)
            {
                // TicketCollect must have an entry at pcIndex.
                DRAVALIX_ZLB.instance.TicketCollect[pcIndex] += iValue;
            }
        }
    }

    /*
	* 回传选单设定
	*/
    //回传是否是自由模式
    public static int IsFreePlay()
    {
        // Menu values are floats, and the cast truncates, so a stored "1.9" gives 1.
        return (int)GetMenuSetting("Root.GameMode.Free Play", 0);
    }

    //回传是否在线出票
    public static int IsOnLineTicket()
    {
        return (int)GetMenuSetting("Root.GameMode.IsOnLineTicket", 0);
    }

    //回传是否是投影模式
    public static int IsAttractMode()
    {
        return (int)GetMenuSetting("Root.GameMode.AttractMode", 0);
    }

    //回传是否需要存储投币
    public static int IsSaveCoins()
    {
        return (int)GetMenuSetting("Root.GameMode.Save Coins", 1);//default = ( 1 ) = ON
    }

    //回传声音大小
    public static int GetSysVolume()
    {
        return (int)GetMenuSetting("Root.GameMode.Volume", 10);
    }

    //投币多游戏币
    public static int GetCoinsPerRound()
    {
        return (int)GetMenuSetting("Root.GameMode.Coins Per Game", 2);
    }

    //出币比率
    public static int GetMenuPayOut()
    {
        return (int)GetMenuSetting("Root.GameMode.PayOutValue", 20);
    }

    //游戏开始时以剩余票数设定出票记录
    public static void SetGameStart()
    {
        // Within this class nothing clears the flag, so the copy below runs at most once.
        if (bCallSetGameStart)
        {
            return;
        }

        // Uses iTotalPlayers directly; while it is still -1 because GetTotalPlayers has not run,
        // the loop does nothing, yet the flag is still set.
        for (int i = 0; i < iTotalPlayers; i++)
        {
            if (GetRestTickets(i) > 0)
            {
                // Copies each player's remaining tickets from column 5 into column 1, replacing
                // its value.
                DRAVALIX_Coins.SetCell(i, (int)E2PROM.Ticket, GetRestTickets(i));
            }
        }

        bCallSetGameStart = true;
    }

    //获取选单Ini设定
    public static float GetMenuSetting(string Key = "Root.GameMode.Free Play", float fDefaultValue = -178)
    {
        string value;
        // Without the table, or with no entry for Key, fDefaultValue comes back; an entry that
        // does not parse gives 0, since TryParse sets its out value to 0. E.g. "abc" gives 0 and
        // "2.5" gives 2.5 under current-culture parsing.
        if (DRAVALIX_htGameSetting != null)
        {
            object objValue = DRAVALIX_htGameSetting[Key];
            if (objValue == null)
            {
                return fDefaultValue;
            }
            value = objValue.ToString();
        }
        else
        {
            return fDefaultValue;
        }
        float fValue = 0.0f;
        float.TryParse(value, out fValue);
        return fValue;
    }

    //复制档案
    public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        // Get the subdirectories for the specified directory. 
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);

        DirectoryInfo[] dirs = dir.GetDirectories();

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
        }

        // If the destination directory does not exist, create it. 
        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }


        // Get the files in the directory and copy them to the new location. 
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            // With overwrite false, CopyTo throws IOException if the target file exists, so
            // copying into a folder that already holds the same names stops partway.
            file.CopyTo(temppath, false);
        }

        // If copying subdirectories, copy them and their contents to new location. 
        if (copySubDirs)
        {
            // Each subfolder is copied by the same method, so the whole tree is copied when
            // copySubDirs is true.
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }

    //取得识别码，对应执行路径
    public static string GetPackageName()
    {
        // Asks the current Unity activity for its Android package name; the using blocks dispose
        // both Java references.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            return jo.Call<string>("getPackageName");
    }
}
