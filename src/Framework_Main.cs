/*
 * Boots the framework and then, every frame, turns I/O board input into coin, server-coin and
 * ticket bookkeeping for each player. Awake loads settings, the per-player coin table (main file
 * first, then backup file) and the menu definition into the menu manager and GlobalSetting. It
 * also sizes the per-player arrays and key-name arrays that Update indexes, so it must finish
 * before Start and Update. Start hooks the menu event, applies window settings and starts a
 * background thread that saves the coin table whenever it changes. Update polls
 * Framework_UART_Manager by key name, credits coins, issues tickets in capped batches, tracks how
 * many of each batch come back, and shows a per-board error object while a communication error is
 * flagged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

public class Framework_Main : MonoBehaviour {
	
	
	/// <summary>
	/// Must carry a Framework_Menu_Manager, which Menu_SettingLoading fills with the menu rows.
	/// Update activates this object to open the menu.
	/// </summary>
	public GameObject entMenu;
	/// <summary>
	/// Toggled on and off with the T key in Update.
	/// </summary>
	public GameObject entFPS;
	
	/// <summary>
	/// Per player, how many tickets from the last batch sent to the board are still unaccounted
	/// for. It is set to the batch size when a batch goes out and lowered by Ticketreturn and
	/// TicketOver counts. A new batch is sent only once it is zero or less.
	/// </summary>
	public int[] iDRAVALIX_Main_SendTicketTmp = null;
	/// <summary>
	/// Per-player countdown in seconds, set to 2 when a batch is sent. Once it falls below 0.01,
	/// Update polls TicketOver for that player. It stops decreasing just below -1.001, so it cannot
	/// run down without bound.
	/// </summary>
	public float[] fDRAVALIX_Main_SendTicketTime = null;
	/// <summary>
	/// Largest batch sent in one Ticket command, read from GAMEMODE/EachTimeSendTikcets (the key is
	/// spelled that way) with a default of 30. With 75 tickets owed and a limit of 30, batches go
	/// out as 30, 30 and 15.
	/// </summary>
	public int iEachTimeSendTickets = 0;

    public Camera mCamera;

    public GameObject entAndroidJNI;
    public GameObject backState;
    /// <summary>
    /// Columns per player row in the coin table. Cells are addressed by GlobalSetting.E2PROM values
    /// cast to int, which must stay below this count.
    /// </summary>
    public int iCoinsTotalColumns = 16;
    /// <summary>
    /// Snapshot of the coin table as last saved, which the save thread compares against to detect
    /// changes. It is only created in Awake when the global table is created there.
    /// </summary>
    private Array2DFloat_Manager DRAVALIX_CoinsBackup;

    /// <summary>
    /// Number of coin inputs, equal to players times PosPerCoin; it is recomputed in Awake.
    /// </summary>
    private int iTotalElectronicCoinSelector = 1;
    /// <summary>
    /// Number of coin inputs that map to one player: selector i belongs to player i / iPosPerCoin.
    /// </summary>
    private int iPosPerCoin = 1;

    /// <summary>
    /// Background saver running CheckCoinNSave, aborted in OnDisable.
    /// </summary>
    private Thread mCoinsThread = null;

    /// <summary>
    /// Seconds since Awake, capped near 10 by Update. Server coin inputs are ignored until it
    /// reaches 3.
    /// </summary>
    private float fServerCoinTime = 0;

    void Awake() {
		fServerCoinTime = 0;
		// Keeps this object, and with it the save thread and the input polling, alive across scene
		// loads.
		DontDestroyOnLoad(this);

        // Called first, because everything below reads GlobalSetting.strSettingPath and
        // GlobalSetting.iTotalPlayers.
        GlobalSetting.GetSettingPath();
        GlobalSetting.GetMenuPath();
        GlobalSetting.GetTotalPlayers();
        GlobalSetting.GetLanguage();

        WriteSettingFileList();

        //創路徑
        if (!Directory.Exists(GlobalSetting.strSettingPath))    Directory.CreateDirectory(GlobalSetting.strSettingPath);
		
		//只有在主程式中copy檔案到SD卡
		if(!File.Exists(GlobalSetting.strSettingPath+"DRAVALIX_SettingFileList.ini"))		StartCoroutine(copyAsset2SDcard());
		
		//下這句很重要
		entAndroidJNI.SetActive(true);

        // PosPerCoin defaults to 1, which gives one coin input per player. With 4 players and
        // PosPerCoin 2 there are 8 inputs, Coin0 to Coin7.
        iPosPerCoin = IniConfig.ReadInt("GAMEMODE", "PosPerCoin", 1, GlobalSetting.GetConfigPath());
        iTotalElectronicCoinSelector = GlobalSetting.iTotalPlayers * iPosPerCoin;

        // The name arrays are sized here and filled at the end of Awake. Update indexes them every
        // frame, so Awake must complete before the first Update.
        strCoin = new string[iTotalElectronicCoinSelector];
        strServerCoin = new string[GlobalSetting.iTotalPlayers];
        strTicket = new string[GlobalSetting.iTotalPlayers];
        strTicketreturn = new string[GlobalSetting.iTotalPlayers];
        strTicketOver = new string[GlobalSetting.iTotalPlayers];

        iEachTimeSendTickets = IniConfig.ReadInt("GAMEMODE", "EachTimeSendTikcets", 30, GlobalSetting.GetConfigPath());

        // The table lives on GlobalSetting, so it is created and loaded only once per process.
        if(GlobalSetting.DRAVALIX_Coins==null){
            GlobalSetting.DRAVALIX_Coins = new Array2DFloat_Manager();
			GlobalSetting.DRAVALIX_Coins.Init(GlobalSetting.iTotalPlayers, iCoinsTotalColumns);
			
			//若玩家端讀取失敗則使用集中器的投幣紀錄(目前有個問題是在重啟集中器時會把投幣金額清掉)--這個問題只在模擬時間有
			if(!GlobalSetting.DRAVALIX_Coins.ArrayLoad("DRAVALIX_Coins.txt", false)){
                // Memset(0) clears whatever a failed load left behind before the backup file is
                // tried. If that load also fails, the table starts at all zeros.
                GlobalSetting.DRAVALIX_Coins.Memset(0);
                if (!GlobalSetting.DRAVALIX_Coins.ArrayLoad("DRAVALIX_CoinsBackup.txt", false)) {
                    GlobalSetting.DRAVALIX_Coins.Memset(0);
                }
			}
			
			//設定旗標使一開TicketOut時便會送票
            for (int i=0; i < GlobalSetting.iTotalPlayers; i++){
				// Only the Ticket column (tickets still to be sent) is cleared. RestTickets keeps
				// its loaded value, so outstanding tickets are still reconciled through
				// Ticketreturn and TicketOver.
				GlobalSetting.DRAVALIX_Coins.SetCell(i, (int)GlobalSetting.E2PROM.Ticket, 0);
            }
			
			// The snapshot starts equal to the loaded table, so the save thread writes nothing
			// until the table actually changes.
			DRAVALIX_CoinsBackup = new Array2DFloat_Manager();
			DRAVALIX_CoinsBackup.Init(GlobalSetting.iTotalPlayers, iCoinsTotalColumns);
			DRAVALIX_CoinsBackup.Copy(GlobalSetting.DRAVALIX_Coins);
		}

		#region 讀取選單設定
		// Depends on entMenu and GlobalSetting.iLanguage; it fills the menu manager and, on first
		// load, the game setting table.
		Menu_SettingLoading();
		#endregion
			
        // Expects two comma-separated integers. The default 720,1280 gives a 2160 by 3840 texture
        // below (three times each side) with a 24-bit depth buffer. A malformed value throws from
        // int.Parse.
        string strTmpSize = IniConfig.ReadString("MENU", "Size", "720,1280", GlobalSetting.GetConfigPath());
        string[] strsTmp = strTmpSize.Split(',');
        int iTmpWidth = int.Parse(strsTmp[0]);
        int iTmpHeight = int.Parse(strsTmp[1]);

		GlobalSetting.DRAVALIX_MenuRenderTexture = new RenderTexture(iTmpWidth*3, iTmpHeight*3, 24, RenderTextureFormat.ARGB32);
		GlobalSetting.DRAVALIX_MenuRenderTexture.useMipMap = false;
		
		#region 顯示斷線錯誤的機制
		// Creates one row of 16 slots per I/O board. Update only reads slot 0 of each row, and
		// only when an object has been stored there.
		GlobalSetting.DRAVALIX_UART_errorEnt = new GameObject[GlobalSetting.IOBoardCount][];
		for(int i=0; i<GlobalSetting.IOBoardCount; i++)		GlobalSetting.DRAVALIX_UART_errorEnt[i] = new GameObject[16];
		#endregion
		
		// Sized per player. On the multi-board path, when board and player counts match, they are
		// indexed by board number.
		iDRAVALIX_Main_SendTicketTmp = new int[GlobalSetting.iTotalPlayers];
		fDRAVALIX_Main_SendTicketTime = new float[GlobalSetting.iTotalPlayers];	
		
        // In Touch mode the camera keeps drawing to the screen; any other value sends its output
        // into the menu render texture.
        if (IniConfig.ReadString("MENU", "ControlMode", "Key", GlobalSetting.GetConfigPath()).Equals("Touch")) {
            GlobalSetting.bMenuTouchMode = true;
        } else {
            mCamera.targetTexture = GlobalSetting.DRAVALIX_MenuRenderTexture;
        }

        // Builds names such as Coin0, KeyServerCoin0 and Ticket0, which Update passes to
        // Framework_UART_Manager as key names. They are built once here instead of every frame.
        for (int i = 0;i < iTotalElectronicCoinSelector; i++){
			strCoin[i]="Coin"+i;
        }
        for (int i = 0;i < GlobalSetting.iTotalPlayers; i++){
			strServerCoin[i]="KeyServerCoin"+i;
			strTicket[i]="Ticket"+i;
			strTicketreturn[i]="Ticketreturn"+i;
			strTicketOver[i]="TicketOver"+i;
        }
	}
	
	/// <summary>
	/// Per-selector and per-player key names, filled at the end of Awake.
	/// </summary>
	string[] strCoin;
	string[] strServerCoin;
	string[] strTicket;
	string[] strTicketreturn;
	string[] strTicketOver;

	/// <summary>
	/// Reads Framework_Menu_Main.ini into Menu_Main_Array, one row per line, using 15 tab-separated
	/// fields in a fixed order. It then derives default values for each language column and, on
	/// first load only, builds GlobalSetting.DRAVALIX_htGameSetting with keys of the form
	/// Root.GameMode.&lt;id&gt;.
	/// </summary>
	void Menu_SettingLoading() {
        StreamReader strTmpReader = new StreamReader(GlobalSetting.GetMenuPath() + "Framework_Menu_Main.ini");
        string str = strTmpReader.ReadToEnd();
        strTmpReader.Close();

        // Splitting on \n leaves a trailing \r on CRLF lines, which the loop trims before it
        // splits the fields.
        string[] strTmpLines = str.Split('\n');

        int iMenuRows = 0;

        foreach (string sLine in strTmpLines) {
            // Only lines longer than 3 characters are counted, but the parsing loop below reads
            // the first iMenuRows lines by position. Each menu line therefore needs at least 15
            // tab-separated fields.
            if (sLine.Length > 3) {
                iMenuRows++;
            }
        }
        Framework_Menu_Manager UNIT_TmpMenuManager = entMenu.GetComponent<Framework_Menu_Manager>();
        UNIT_TmpMenuManager.Menu_Main_Array = new Menu_Struct[iMenuRows];
        for (int i = 0; i < iMenuRows; i++) {
            strTmpLines[i] = strTmpLines[i].Trim('\r');
            string[] lines = strTmpLines[i].Split('\t');
            int iField = 0;
            UNIT_TmpMenuManager.Menu_Main_Array[i].Level = int.Parse(lines[iField++]);
            UNIT_TmpMenuManager.Menu_Main_Array[i].strValueID = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].Text_Item = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].Text_CN = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].type = lines[iField++];
            // This field holds two comma-separated integers: 3,5 gives jump.x 3 and jump.y 5. The
            // Bound field further down has the same shape but is parsed as floats.
            string[] strTmpI = lines[iField++].Split(',');
            UNIT_TmpMenuManager.Menu_Main_Array[i].jump.x = int.Parse(strTmpI[0]);
            UNIT_TmpMenuManager.Menu_Main_Array[i].jump.y = int.Parse(strTmpI[1]);
            UNIT_TmpMenuManager.Menu_Main_Array[i].strDefaultValue = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].strItemState = lines[iField++];
            strTmpI = lines[iField++].Split(',');
            UNIT_TmpMenuManager.Menu_Main_Array[i].Bound.x = float.Parse(strTmpI[0]);
            UNIT_TmpMenuManager.Menu_Main_Array[i].Bound.y = float.Parse(strTmpI[1]);
            UNIT_TmpMenuManager.Menu_Main_Array[i].OtherValue = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].StrTipValue = lines[iField++];
            // Only the exact uppercase TRUE counts as true; any other text, including lowercase
            // true, gives false.
            UNIT_TmpMenuManager.Menu_Main_Array[i].ClearTotalCoinsTickets
                = lines[iField++] == "TRUE" ? true : false;
            UNIT_TmpMenuManager.Menu_Main_Array[i].OnCommand = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].OffCommand = lines[iField++];
            UNIT_TmpMenuManager.Menu_Main_Array[i].RestartEXE
                = lines[iField++] == "TRUE" ? true : false;
        }

        int I;
        int iPlayerNumber;
        string strTmpSplitChar;
        for (I = 0; I < UNIT_TmpMenuManager.Menu_Main_Array.Length; I++) {
            // A level 2 or 3 id that contains # starts with a player number, as in 3#Volume. Only
            // the first character is parsed, so the number must be a single digit.
            if (UNIT_TmpMenuManager.Menu_Main_Array[I].Level == 2
                || UNIT_TmpMenuManager.Menu_Main_Array[I].Level == 3) {
                if (UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID.Contains("#")) {
                    strTmpSplitChar = UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID.Substring(0, 1);
                    iPlayerNumber = int.Parse(strTmpSplitChar);
                    // With 2 players, for example, a row for player 3 is hidden.
                    if (iPlayerNumber > GlobalSetting.iTotalPlayers)
                        UNIT_TmpMenuManager.Menu_Main_Array[I].strItemState = "hideitem";
                    // Level 2 keeps the text after the two-character prefix, so 3#Volume becomes
                    // Volume. Level 3 loses its id entirely and is then skipped when the settings
                    // table is built.
                    if (UNIT_TmpMenuManager.Menu_Main_Array[I].Level == 2) {
                        UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID
                            = UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID.Substring(2);
                    } else {
                        UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID = string.Empty;
                    }
                }
            }
        }

        // The column count comes from splitting row 0's item text on ^, and the columns are later
        // indexed by GlobalSetting.iLanguage. A default of 5^7 fills the columns with 5 and 7,
        // while a plain 5 fills every column with 5. A ^ default with fewer parts than there are
        // columns throws.
        if (UNIT_TmpMenuManager.Menu_DefaultValue == null) {
            int iColumn;
            string[] strTmp = UNIT_TmpMenuManager.Menu_Main_Array[0].Text_Item.Split('^');
            int iColumns = strTmp.Length;

            UNIT_TmpMenuManager.Menu_DefaultValue = new float[iMenuRows, iColumns];
            for (I = 0; I < iMenuRows; I++) {
                if (UNIT_TmpMenuManager.Menu_Main_Array[I].strDefaultValue.Contains("^")) {
                    strTmp = UNIT_TmpMenuManager.Menu_Main_Array[I].strDefaultValue.Split('^');
                    for (iColumn = 0; iColumn < iColumns; iColumn++) {
                        UNIT_TmpMenuManager.Menu_DefaultValue[I, iColumn] = float.Parse(strTmp[iColumn]);
                    }
                } else {
                    for (iColumn = 0; iColumn < iColumns; iColumn++) {
                        UNIT_TmpMenuManager.Menu_DefaultValue[I, iColumn] = float.Parse(UNIT_TmpMenuManager.Menu_Main_Array[I].strDefaultValue);
                    }
                }
            }
        }

        // Built once per process; later loads reuse the existing table and the existing
        // IsTicketOut value.
        if (GlobalSetting.DRAVALIX_htGameSetting == null) {   //先初始化
            GlobalSetting.DRAVALIX_htGameSetting = new Hashtable();

            string filePath = GlobalSetting.strSettingPath + "DRAVALIX_htGameSetting.ini";
            float fTmpValue = 0;
            // Rows at level 2 and rows with an empty id are skipped. Ids must be unique, since
            // Hashtable.Add throws on a duplicate key.
            for (I = 0; I < iMenuRows; I++) {
                if (UNIT_TmpMenuManager.Menu_Main_Array[I].Level != 2
                    && UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID.Length > 0) {//第三層
                    // -1 is the fallback passed to ReadFloat. Any negative result falls back to
                    // the default for the current GlobalSetting.iLanguage column, so a stored
                    // negative value is never used.
                    fTmpValue = IniConfig.ReadFloat("MenuSetting",
                        "Root.GameMode." + UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID,
                        -1,
                        filePath);
                    if (fTmpValue < 0) {
                        fTmpValue = UNIT_TmpMenuManager.Menu_DefaultValue[I,
                            GlobalSetting.iLanguage];
                    }
                    GlobalSetting.DRAVALIX_htGameSetting.Add(
                        "Root.GameMode." + UNIT_TmpMenuManager.Menu_Main_Array[I].strValueID,
                        fTmpValue);
                }
            }
            // Indexer assignment, unlike Add, overwrites any existing Root.Language entry.
            GlobalSetting.DRAVALIX_htGameSetting["Root.Language"] = IniConfig.ReadInt(
                "MenuSetting", "Root.Language", 0, filePath);
            // IsTicketOut is true only when the setting equals exactly 1.
            GlobalSetting.IsTicketOut = GlobalSetting.GetMenuSetting(
                "Root.GameMode.Tickets Out") == 1 ? true : false;
        }
	}

	/// <summary>
	/// Copies each file named in the streaming-assets list (names separated by ;) into the setting
	/// path, then calls ResetPlayer. Each download is awaited before its file is written. For a
	/// name containing /, only the folder before the first / is created.
	/// </summary>
	IEnumerator copyAsset2SDcard(){
		WWW www = new WWW(Application.streamingAssetsPath + "/Setting/"+"DRAVALIX_SettingFileList.ini");
		yield return www;
		string strTmpAll = www.text;
		string[] filenames=strTmpAll.Split(';');
		int index;
		for(int i=0; i<filenames.Length; i++){
			//有些檔案不是在同一個目錄底下時需先建好目錄
			index = filenames[i].IndexOf("/");
			if(index > 0){
				string strFolder = filenames[i].Substring(0, index) + "/";
				if(!Directory.Exists(GlobalSetting.GetSettingPath() + strFolder)){
					Directory.CreateDirectory(GlobalSetting.GetSettingPath() + strFolder);
				}
			}
			www = new WWW(Application.streamingAssetsPath + "/Setting/" + filenames[i]);
			yield return www;
			// FileMode.Create overwrites an existing file with the same name.
			FileStream fs = new FileStream((GlobalSetting.strSettingPath + (filenames[i])), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
			fs.Write(www.bytes, 0, www.bytes.Length);
			fs.Close();
        }
		
		//這裏要重新啟動裝置，才能確保檔案是在正確的讀取下
		Framework_Call_JNI.ResetPlayer();
		yield break;
	}

    void WriteSettingFileList() {
    }

	/// <summary>
	/// Runs as a coroutine so it can wait one frame after changing the resolution before setting
	/// the cursor. The subscription here pairs with the unsubscribe in OnDestroy.
	/// </summary>
	IEnumerator Start() {
		Framework_Menu_Manager.OnMenuEvent += OnMenuEvent;

        for (int ioBoardIndex = 0; ioBoardIndex < GlobalSetting.IOBoardCount; ioBoardIndex++) {
            // Clears each board's error flag so that Update starts with the error objects hidden.
            Framework_UART_Manager.instance.ComError[ioBoardIndex] = false;
        }
        //----------------------------------------------------------
        //設定視窗風格 供編譯後使用
        //----------------------------------------------------------
        if (!Application.isEditor) {
			string sTmpFilePath=GlobalSetting.strSettingPath+"PlayerSetting.ini";
            int iMonitors = IniConfig.ReadInt("GAMEMODE", "Monitors", 1, GlobalSetting.GetConfigPath());

            if (IniConfig.ReadInt("Window", "FullScreen",1, sTmpFilePath) > 0) {
                int width = IniConfig.ReadInt("Window", "fwidth", 1024, sTmpFilePath);
                int height = IniConfig.ReadInt("Window", "fheight", 768, sTmpFilePath);
				// The width is multiplied by the GAMEMODE Monitors count: 2 monitors at 1024 gives
				// a 2048 by 768 full-screen resolution.
				Screen.SetResolution(width*iMonitors, height, true);
            }

			yield return 0;

            //設定滑鼠是否可見
			if (IniConfig.ReadInt("Window", "ShowCursor",0, sTmpFilePath) > 0) {
                Cursor.visible = true;
            } else {
                Cursor.visible = false;
            }
        }
		// The system volume is divided by 10, so a value of 10 gives full listener volume.
		AudioListener.volume = GlobalSetting.GetSysVolume()/10f;
        // The thread starts only after Awake has created the snapshot it compares against.
        mCoinsThread = new Thread(CheckCoinNSave);
        mCoinsThread.Start();
        
        StartCoroutine(CheckbCallSetGameStart());
	}

    void OnMenuEvent(bool bEnter, bool bSaveExit) {
        if (bEnter == false) {   //退出選單時要去更新GlobalSetting.IsTicketOut  因為它只有在開機時讀選單設定
            GlobalSetting.IsTicketOut = GlobalSetting.GetMenuSetting(
                "Root.GameMode.Tickets Out") == 1 ? true : false;
        }
    }

    /// <summary>
    /// Counts down 60 seconds of frame time, then logs an error if GlobalSetting.bCallSetGameStart
    /// was never set. Until that flag is set, the menu key and ticket output in Update stay
    /// inactive.
    /// </summary>
    IEnumerator CheckbCallSetGameStart() {
        float fTime = 60;   //1分鐘過後通知程式設計師
        while (fTime > 0) {
            fTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        if (GlobalSetting.bCallSetGameStart == false) {
            Debug.LogError("Call GlobalSetting.SetGameStart();");
        }
    }

    /// <summary>
    /// Polls every 300 ms on a background thread. When the table differs from the snapshot and
    /// IsSaveCoins() is positive, it updates the snapshot first, then writes the main file and, 300
    /// ms later, the backup file; Awake reads them back in that order. A change made during the
    /// writes no longer matches the snapshot, so a later pass saves it.
    /// </summary>
    void CheckCoinNSave() {
        while (true) {
            Thread.Sleep(300);
			if(!DRAVALIX_CoinsBackup.IsEqual(GlobalSetting.DRAVALIX_Coins) && GlobalSetting.IsSaveCoins()>0){
				DRAVALIX_CoinsBackup.Copy(GlobalSetting.DRAVALIX_Coins);
				GlobalSetting.DRAVALIX_Coins.ArraySave("DRAVALIX_Coins.txt");
                Thread.Sleep(300);
                GlobalSetting.DRAVALIX_Coins.ArraySave("DRAVALIX_CoinsBackup.txt");
                //上面兩行中間要隔一段時間, 不然兩個同時Save會有問題
			}
        }
    }

    void OnDisable() {
        if (mCoinsThread != null) {
            // Abort is the only way the endless loop in CheckCoinNSave ends.
            mCoinsThread.Abort();
        }
    }

	void Update() {
        if (fServerCoinTime < 10) {
            fServerCoinTime += Time.deltaTime;
        }
		
		//檢查M卡是否有插入
        for (int ioBoardIndex = 0; ioBoardIndex < GlobalSetting.IOBoardCount; ioBoardIndex++) {
            // A value of 1 on any board posts KeyM; the menu itself opens further down, through
            // WaitMessage.
            if (Framework_UART_Manager.instance.GetData("KeyM", ioBoardIndex) == 1) {
                MessageManager.instance.SendMessage("KeyM", null);
            }
        }
		

		//右Alt+F12
        if (Input.GetKey(KeyCode.RightAlt) && Input.GetKeyDown(KeyCode.F12)) {
            Framework_Call_JNI.ResetPlayer();
        }
		//右Alt+F11 暫停玩家端
        if (Input.GetKey(KeyCode.RightAlt) && Input.GetKeyDown(KeyCode.F11)) {
			GlobalSetting.PausePlayer();
        }
		//按下Backspace截圖
        if (Input.GetKeyDown(KeyCode.Backspace)) {
			string strTmpFileName;
			
			// Outside the editor, the name is prefixed with ../ so the file is written one
			// directory up. The result looks like yyyy-MM-dd HHmmssScreenshot.png, with no
			// separator before Screenshot.
			if(!Application.isEditor)
				strTmpFileName="../"+DateTime.Now.ToString("yyyy-MM-dd HHmmss");
			else
				strTmpFileName=DateTime.Now.ToString("yyyy-MM-dd HHmmss");
			
			
			strTmpFileName+="Screenshot.png";
			ScreenCapture.CaptureScreenshot(strTmpFileName);
        }

		if ( Input.GetKeyDown(KeyCode.T)) {
			entFPS.SetActive(!entFPS.activeSelf);
		}
		
		// isInMenu is set to 1 here, and the menu is not opened again while it is positive, so
		// repeated KeyM messages do not reopen it.
		if (MessageManager.instance.WaitMessage("KeyM") && (GlobalSetting.bCallSetGameStart)) {
            if (GlobalSetting.isInMenu <= 0) {
                GlobalSetting.isInMenu = 1;
                entMenu.SetActive(true);
            }
        }
		
		int iT;
		
        // Single-board path: each coin selector and each player has its own named input on board
        // 0.
        if (GlobalSetting.IOBoardCount == 1) {
            // With PosPerCoin 2, input Coin5 credits player 2 (5 / 2). Coins that arrive while
            // isInMenu is positive are not credited.
            for (int i = 0; i < iTotalElectronicCoinSelector; i++) {
                iT = Framework_UART_Manager.instance.GetData(strCoin[i],0);
                if (iT > 0 && GlobalSetting.isInMenu <= 0) {
                    GlobalSetting.InsertCoins(i / iPosPerCoin, iT);
                }
            }

            //送樂透
            iT = Framework_UART_Manager.instance.GetData("KeyServerCoin", 0);
            // The shared KeyServerCoin input credits every player at once. Only when it is
            // inactive are the per-player KeyServerCoinN inputs checked, and both are ignored
            // during the first 3 seconds after Awake.
            if (iT > 0 && GlobalSetting.isInMenu <= 0
                && fServerCoinTime >= 3) {
                for (int i = 0; i < GlobalSetting.iTotalPlayers; i++) {
                    GlobalSetting.InsertServerCoin(i);
                }
            } else {
                for (int i = 0; i < GlobalSetting.iTotalPlayers; i++) {
                    iT = Framework_UART_Manager.instance.GetData(strServerCoin[i], 0);
                    //送樂透
                    if (iT > 0 && GlobalSetting.isInMenu <= 0
                        && fServerCoinTime >= 3) {
                        GlobalSetting.InsertServerCoin(i);
                    }
                }
            }
			// Ticket output runs only when the Tickets Out setting is on and SetGameStart has been
			// called. Each frame makes two passes: returns are counted first, then new batches are
			// issued.
			if(GlobalSetting.IsTicketOut && GlobalSetting.bCallSetGameStart){
                for (int i=0;i < GlobalSetting.iTotalPlayers; i++){
					
					// Players with no RestTickets skip return counting.
					if(GlobalSetting.GetRestTickets(i) <= 0)			continue;
					
					iT = Framework_UART_Manager.instance.GetData(strTicketreturn[i], 0);
					if(iT > 0){
						iDRAVALIX_Main_SendTicketTmp[i] -= iT;
						// A return lowers both the open batch and RestTickets. RestTickets is
						// clamped so that a larger return count cannot leave it below zero.
						GlobalSetting.DRAVALIX_Coins.SubCell(i, (int)GlobalSetting.E2PROM.RestTickets, iT);
                        if (GlobalSetting.GetRestTickets(i) < 0) {
                            GlobalSetting.DRAVALIX_Coins.SetCell(i, (int)GlobalSetting.E2PROM.RestTickets, 0);
                        }
					}
	            }
				
	            for (int i=0; i < GlobalSetting.iTotalPlayers; i++){
					iT = (int)GlobalSetting.DRAVALIX_Coins.GetCell(i, (int)GlobalSetting.E2PROM.Ticket);
					// A new batch goes out only when tickets are owed and the previous batch is
					// fully accounted for. Example: with Ticket 45, a limit of 30 and an open
					// batch of 0, the code sends 30, Ticket drops to 15, the open batch becomes 30
					// and the timer is set to 2 seconds.
					if(iT > 0  &&  iDRAVALIX_Main_SendTicketTmp[i] <= 0){
						//20161219因TX票機硬體在收到59A3命令並回應後再去出票(但InsertTicket()會把票數扣掉)，造成(若同時要出2張票不會有問題，但只發1張時)錯誤(若要出1張票卻被UNIS_Coins.SubCell()扣掉兩張)
						//為了降低判斷在電流不穩或突發情形下票務出錯 忍痛修改舊協定架構 在考慮不影響下個function情形下改成由108A3常態發出票數
						if(iT>iEachTimeSendTickets){
							iT=iEachTimeSendTickets;
						}
						iDRAVALIX_Main_SendTicketTmp[i] = iT;
						Framework_UART_Manager.instance.SetData(strTicket[i], iT, 0);
						GlobalSetting.DRAVALIX_Coins.SubCell(i, (int)GlobalSetting.E2PROM.Ticket, iT);
						fDRAVALIX_Main_SendTicketTime[i] = 2;
					} else if(GlobalSetting.GetRestTickets(i) <= 0) {
						iDRAVALIX_Main_SendTicketTmp[i] = 0;
					} else {
						// Otherwise the batch is still open. The timer counts down, and from about
						// 2 seconds after sending, TicketOver counts are read each frame and
						// subtracted like returns, but without the clamp to zero.
						if(fDRAVALIX_Main_SendTicketTime[i] >= -1.001f){
							fDRAVALIX_Main_SendTicketTime[i] -= Time.deltaTime;
						}
						if(fDRAVALIX_Main_SendTicketTime[i] < 0.01f  &&  GlobalSetting.GetRestTickets(i) > 0) {
							iT = Framework_UART_Manager.instance.GetData_Initial (strTicketOver[i], 0);
							//此情形為因出票時遇到中斷(如果直在按掉電閘或TX和RS232沒連接在有使用RS422)而導致的出票沒完，補償機制
							//0805數據記錄上會以票數的方式記錄而非金額，金額部分會因改變系統版號折抵一次出票數記錄
							if(iT>0){
								iDRAVALIX_Main_SendTicketTmp[i] -= iT;
								GlobalSetting.DRAVALIX_Coins.SubCell(i, (int)GlobalSetting.E2PROM.RestTickets, iT);
							}
						}
					}
				}
			}
		} else { //IOBoardCount>1
            // Multi-board path: a board-wide Coin value credits player ioBoardIndex / iPosPerCoin.
            // Only when it reports nothing are the per-selector CoinN inputs read, and those are
            // always read from board 0.
            for (int ioBoardIndex = 0; ioBoardIndex < GlobalSetting.IOBoardCount; ioBoardIndex++) {
                iT = Framework_UART_Manager.instance.GetData_Initial("Coin", ioBoardIndex);
                if (iT > 0 && GlobalSetting.isInMenu <= 0) {
					GlobalSetting.InsertCoins(ioBoardIndex / iPosPerCoin, iT);
				}else{
					for(int i = 0; i < iTotalElectronicCoinSelector; i++){
						iT = Framework_UART_Manager.instance.GetData_Initial(strCoin[i], 0);
	                	if(iT > 0 && GlobalSetting.isInMenu <= 0){
							GlobalSetting.InsertCoins(i / iPosPerCoin, iT);
	                	}
					}
				}

                // With sameProtocol, each board's KeyServerCoin credits only the player whose
                // index matches the board; otherwise it credits every player.
                iT = Framework_UART_Manager.instance.GetData("KeyServerCoin", ioBoardIndex);
                if (iT > 0 && GlobalSetting.isInMenu <= 0
                    && fServerCoinTime >= 3) {
                    if (Framework_UART_Manager.instance.sameProtocol) {
                        GlobalSetting.InsertServerCoin(ioBoardIndex);
                    } else {
                        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++) {
                            GlobalSetting.InsertServerCoin(i);
                        }
                    }
                } else {
                    for (int i = 0; i < GlobalSetting.iTotalPlayers; i++) {
                        iT = Framework_UART_Manager.instance.GetData(strServerCoin[i], ioBoardIndex);
						//送樂透
						if(iT>0 && GlobalSetting.isInMenu<=0
                            && fServerCoinTime >= 3){
							GlobalSetting.InsertServerCoin(i);
						}
					}
				}

                // When sameProtocol holds and there is one board per player, board i serves player
                // i through unnumbered key names. Otherwise each board is asked for every player's
                // numbered keys, and the same per-player arrays are updated from each board in
                // turn.
                if (GlobalSetting.IsTicketOut && GlobalSetting.bCallSetGameStart) {
                    if (Framework_UART_Manager.instance.sameProtocol && GlobalSetting.iTotalPlayers == GlobalSetting.IOBoardCount) {
                        // This continue skips only the rest of this board's ticket step, which is
                        // the last work in the board loop.
                        if (GlobalSetting.GetRestTickets(ioBoardIndex) <= 0)
                            continue;

                        iT = Framework_UART_Manager.instance.GetData_Initial("Ticketreturn", ioBoardIndex);
						if(iT > 0){
							iDRAVALIX_Main_SendTicketTmp[ioBoardIndex] -= iT;
							GlobalSetting.DRAVALIX_Coins.SubCell(
                                ioBoardIndex, (int)GlobalSetting.E2PROM.RestTickets, iT);
							if (GlobalSetting.GetRestTickets(ioBoardIndex) < 0) {
                                GlobalSetting.DRAVALIX_Coins.SetCell(
                                    ioBoardIndex, (int)GlobalSetting.E2PROM.RestTickets, 0);
							}
						}
                        iT = (int)GlobalSetting.DRAVALIX_Coins.GetCell(ioBoardIndex, (int)GlobalSetting.E2PROM.Ticket);
						if(iT>0 && iDRAVALIX_Main_SendTicketTmp[ioBoardIndex]<=0) {
							if(iT > iEachTimeSendTickets){
								iT = iEachTimeSendTickets;
							}
							iDRAVALIX_Main_SendTicketTmp[ioBoardIndex] = iT;
							Framework_UART_Manager.instance.SetData("Ticket", iT, ioBoardIndex);
							GlobalSetting.DRAVALIX_Coins.SubCell(
                                ioBoardIndex, (int)GlobalSetting.E2PROM.Ticket, iT);
							fDRAVALIX_Main_SendTicketTime[ioBoardIndex] = 2;
						} else if(GlobalSetting.GetRestTickets(ioBoardIndex) <= 0) {
							iDRAVALIX_Main_SendTicketTmp[ioBoardIndex] = 0;
						} else {
							if(fDRAVALIX_Main_SendTicketTime[ioBoardIndex] >= -1.001f){
								fDRAVALIX_Main_SendTicketTime[ioBoardIndex] -= Time.deltaTime;
							}
                            if (fDRAVALIX_Main_SendTicketTime[ioBoardIndex] < 0.01f
                                && GlobalSetting.GetRestTickets(ioBoardIndex) > 0) {
                                iT = Framework_UART_Manager.instance.GetData_Initial("TicketOver", ioBoardIndex);
								if(iT>0){
									iDRAVALIX_Main_SendTicketTmp[ioBoardIndex] -= iT;
									GlobalSetting.DRAVALIX_Coins.SubCell(
                                        ioBoardIndex, (int)GlobalSetting.E2PROM.RestTickets, iT);
								}
							}
						}
					} else {
						for (int i = 0; i < GlobalSetting.iTotalPlayers; i++) {
							if(GlobalSetting.GetRestTickets(i) <= 0)
								continue;
							
							iT = Framework_UART_Manager.instance.GetData_Initial(strTicketreturn[i], ioBoardIndex);
							if(iT > 0){
								iDRAVALIX_Main_SendTicketTmp[i] -= iT;
								GlobalSetting.DRAVALIX_Coins.SubCell(i, (int)GlobalSetting.E2PROM.RestTickets, iT);
								if (GlobalSetting.GetRestTickets(i) < 0) {
                                    GlobalSetting.DRAVALIX_Coins.SetCell(i, (int)GlobalSetting.E2PROM.RestTickets, 0);
								}
							}
                            iT = (int)GlobalSetting.DRAVALIX_Coins.GetCell(i, (int)GlobalSetting.E2PROM.Ticket);
							if(iT>0 && iDRAVALIX_Main_SendTicketTmp[i]<=0) {
								if(iT > iEachTimeSendTickets){
									iT = iEachTimeSendTickets;
								}
								iDRAVALIX_Main_SendTicketTmp[i] = iT;
								Framework_UART_Manager.instance.SetData(strTicket[i], iT, ioBoardIndex);
								GlobalSetting.DRAVALIX_Coins.SubCell(i, (int)GlobalSetting.E2PROM.Ticket, iT);
								fDRAVALIX_Main_SendTicketTime[i] = 2;
							} else if(GlobalSetting.GetRestTickets(i) <= 0) {
								iDRAVALIX_Main_SendTicketTmp[i] = 0;
							} else {
								if(fDRAVALIX_Main_SendTicketTime[i] >= -1.001f){
									fDRAVALIX_Main_SendTicketTime[i] -= Time.deltaTime;
								}
                                if (fDRAVALIX_Main_SendTicketTime[i] < 0.01f
                                    && GlobalSetting.GetRestTickets(i) > 0) {
                                    iT = Framework_UART_Manager.instance.GetData_Initial(strTicketOver[i], ioBoardIndex);
									if(iT>0){
										iDRAVALIX_Main_SendTicketTmp[i] -= iT;
										GlobalSetting.DRAVALIX_Coins.SubCell(i, (int)GlobalSetting.E2PROM.RestTickets, iT);
									}
								}
							}
						}
					}
				}
			}
		}
		
		// Every frame, shows or hides slot 0 of each board's error row to match that board's
		// ComError flag.
		for(int i=0; i<GlobalSetting.IOBoardCount; i++){
			if(	GlobalSetting.DRAVALIX_UART_errorEnt[i][0] != null){
				if(    Framework_UART_Manager.instance.ComError[i]){
					GlobalSetting.DRAVALIX_UART_errorEnt[i][0].SetActive(true);
				}else{
					GlobalSetting.DRAVALIX_UART_errorEnt[i][0].SetActive(false);
				}
			}
		}
	}

    /// <summary>
    /// Removes the static event handler so the destroyed component is no longer called or
    /// referenced by the event.
    /// </summary>
    void OnDestroy() {
        Framework_Menu_Manager.OnMenuEvent -= OnMenuEvent;
    }
}
