/*
 * Drives the game from the keyboard, touch or on-screen buttons by sending "Key" plus a key name
 * through MessageManager, and inserts test coins. In manual mode, number keys insert coins per
 * player and the test keys send messages with key repeat. Auto mode tops up each player's coins
 * and sends each configured key at random intervals. Keypad plus and minus set how many coins one
 * insert adds. A tap in the top-right corner toggles the button panel drawn in OnGUI.
 */
using UnityEngine;

public class Framework_Keyboard_Test : MonoBehaviour {

	/// <summary>
	/// Toggled by Left Alt+F9 or the DRAVALIX_AutoTest message, which the panel's first button also
	/// sends.
	/// </summary>
	private bool bAutoTest = false;

	/// <summary>
	/// These keys repeat while held; ManualTestGetKeys below send a message on every frame they are
	/// held.
	/// </summary>
	public KeyCode[] ManualTestKeys;

	public KeyCode[] ManualTestGetKeys;

	/// <summary>
	/// Each entry sends its key repeatedly, waiting a random time between the two delays.
	/// </summary>
	[System.Serializable]
	public class AutoTestMessage_Struct{
		public KeyCode strKeyName		=	new KeyCode();
		public float DelayMinSeconds	=	0;
		public float DelayMaxSeconds	=	0;
	}

	public AutoTestMessage_Struct[] AutoTestMessage;

	/// <summary>
	/// Coin table column compared in auto mode, read from the config in Start.
	/// </summary>
	private int mTestCoinColumn = 0;

	/// <summary>
	/// In auto mode, a player gets coins inserted while their count in mTestCoinColumn is below
	/// this.
	/// </summary>
	public int mTestCoinGreater = 5;

	private int iTotalPlayer;

	private float[] fPassTime;

	/// <summary>
	/// Player i inserts coins with the key at index i.
	/// </summary>
	KeyCode[] CoinInputKeys = new KeyCode[]{
		KeyCode.Alpha1,KeyCode.Alpha2,KeyCode.Alpha3,KeyCode.Alpha4,KeyCode.Alpha5
		,KeyCode.Alpha6,KeyCode.Alpha7,KeyCode.Alpha8,KeyCode.Alpha9
	};


	/// <summary>
	/// A change to iEachTimeCoinIns shows its label for 2 seconds.
	/// </summary>
	private int bShowCoinIns = 0;
	private float fShowCoinInsTime = 0;
	private int iEachTimeCoinIns = 1;

	private float[] fPassTimeKeyPress;
	/// <summary>
	/// Per key: 0 not held, 1 first message sent, 2 repeating.
	/// </summary>
	private int[] iKeyPressFirst;

	/// <summary>
	/// Starts at 0.5 seconds; after each message a new delay is drawn from the entry's range.
	/// </summary>
	float[] DelaySeconds;

	void Awake(){}

	void Start(){

		iTotalPlayer = GlobalSetting.iTotalPlayers;

		bAutoTest = false;

		fPassTime = new float[AutoTestMessage.Length];

		fPassTimeKeyPress = new float[ManualTestKeys.Length];
		iKeyPressFirst	  = new int[ManualTestKeys.Length];

		DelaySeconds = new float[AutoTestMessage.Length];

		for(int i = 0; i < AutoTestMessage.Length; i++){

			DelaySeconds[i] = 0.5f;
		}

		mTestCoinColumn = IniConfig.ReadInt("MENU", "ClearCoinsColumn", 0, GlobalSetting.GetConfigReadOnlyPath());
	}

	void Update(){
	
		//Press left alt + F9 to switch the test mode
		if( (Input.GetKey(KeyCode.LeftAlt) == true && Input.GetKeyDown(KeyCode.F9))
			|| MessageManager.instance.WaitMessage("DRAVALIX_AutoTest") == true)
		{

			//Switch the auto test status
			bAutoTest = !bAutoTest;

			if(bAutoTest == true){

				Debug.Log("Start Auto Test.");
			}
			else{
				
				Debug.Log("Start Manual Test.");
			}
		}

		if(Input.GetKeyDown(KeyCode.KeypadMinus) == true){

			iEachTimeCoinIns -= 1;

			// Coins per insert never go below 1.
			if(iEachTimeCoinIns <= 0){

				iEachTimeCoinIns = 1;
			}

			bShowCoinIns = 1;

			fShowCoinInsTime = 2f;
		}
		else if(Input.GetKeyDown(KeyCode.KeypadPlus) == true){

			iEachTimeCoinIns += 1;

			bShowCoinIns = 1;

			fShowCoinInsTime = 2f;
		}

		if(fShowCoinInsTime > 0){

			fShowCoinInsTime -= Time.deltaTime;
		}
		else{

			bShowCoinIns = 0;
		}


		if(bAutoTest == false){
			
			for(int i = 0; i < iTotalPlayer; i++){
				
				// Coins are not inserted while GlobalSetting.isInMenu is above 0.
				if(Input.GetKeyDown(CoinInputKeys[i]) == true && GlobalSetting.isInMenu <= 0){
					
					GlobalSetting.InsertCoins(i, iEachTimeCoinIns);
					
					DRAVALIX_SoundManage.PlaySoundInstance("DRAVALIX_SoundTest", "01", 1, true);
				}
			}

			for(int i = 0; i < ManualTestKeys.Length; i++){

				// A held key sends on the first frame, again after 0.5 s, then every 0.1 s;
				// releasing it resets the state to 0.
				if(Input.GetKey(ManualTestKeys[i]) == true){

					if(iKeyPressFirst[i] <= 0){
						
						MessageManager.instance.SendMessage("Key" + ManualTestKeys[i].ToString());
						iKeyPressFirst[i] = 1;
						fPassTimeKeyPress[i] = 0;
					}
					else if(fPassTimeKeyPress[i] >= 0.5f && iKeyPressFirst[i] == 1){
						
						MessageManager.instance.SendMessage("Key" + ManualTestKeys[i].ToString());
						iKeyPressFirst[i] = 2;
						fPassTimeKeyPress[i] = 0;
					}
					else if(fPassTimeKeyPress[i] >= 0.1f && iKeyPressFirst[i] == 2){
						
						MessageManager.instance.SendMessage("Key" + ManualTestKeys[i].ToString());
						iKeyPressFirst[i] = 2;
						fPassTimeKeyPress[i] = 0;
					}
					
					fPassTimeKeyPress[i] += Time.deltaTime;
				}
				else{
					
					iKeyPressFirst[i] = 0;
				}
			}
			
			for(int i = 0; i < ManualTestGetKeys.Length; i++){
				
				if(Input.GetKey(ManualTestGetKeys[i]) == true){
					MessageManager.instance.SendMessage("Key" + ManualTestGetKeys[i].ToString());								
				}					
			}
		}		

		if(bAutoTest == true){

			for(int i = 0; i < iTotalPlayer; i++){
				
				// Checked every frame, so a player below the threshold gets coins on each frame
				// until they reach it.
				if(GlobalSetting.DRAVALIX_Coins.GetCell(i, mTestCoinColumn) < mTestCoinGreater){
					
					GlobalSetting.InsertCoins(i, iEachTimeCoinIns);
				}
			}
			for(int i = 0; i < AutoTestMessage.Length; i++){

				fPassTime[i] += Time.deltaTime;

				if(fPassTime[i] >= DelaySeconds[i]){

					fPassTime[i] = 0;

					MessageManager.instance.SendMessage("Key" + AutoTestMessage[i].strKeyName.ToString());


					DelaySeconds[i] = Random.Range(AutoTestMessage[i].DelayMinSeconds, AutoTestMessage[i].DelayMaxSeconds);
				}
			}
		}

		//iPhone mouse.
		if( Input.GetMouseButtonDown(0)){
			// A click within 8 pixels of the top-right corner toggles the panel; mouse y counts up
			// from the bottom.
			if(Input.mousePosition.x > (Screen.width - 8))
				if(Input.mousePosition.x < (Screen.width))
					if(Input.mousePosition.y > (Screen.height - 8))
						if(Input.mousePosition.y < (Screen.height))
			{
				bShowTouchButton = !bShowTouchButton;

			}
		}

		//Android Surface.
		if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began){

			// Only the first touch, on the frame it begins, is checked, against a 16-pixel corner.
			if(Input.touches[0].position.x > (Screen.width - 16))
				if(Input.touches[0].position.x < (Screen.width))
					if(Input.touches[0].position.y > (Screen.height - 16))
						if(Input.touches[0].position.y < (Screen.height))
			{
				bShowTouchButton = !bShowTouchButton;
			}
		
		}
	}

	bool bShowTouchButton = false;

	void OnGUI() {

		if(bShowCoinIns > 0){

			GUI.Label(new Rect(10, 10, 100, 20), "CoinIns: " + iEachTimeCoinIns.ToString());
		}
			

		if(bShowTouchButton == false){

			return;
		}


		// The mode and Coin buttons count as 2, so with 8 manual keys the first row fills at 10
		// and the next row goes near the bottom.
		int iButtonsInRow = 0;

		GUILayout.BeginHorizontal();

		string strAutoManual = "";
		if(bAutoTest == false){

			strAutoManual = "A_Test";
		}
		else{

			strAutoManual = "M_Test";
		}

		// The label names the mode the button switches to.
		if(GUILayout.Button(strAutoManual, GUILayout.Width(60), GUILayout.Height(60))){

			MessageManager.instance.SendMessage("DRAVALIX_AutoTest");
		}

		if(bAutoTest == false){				

			if(GUILayout.Button("Coin", GUILayout.Width(60), GUILayout.Height(60))){

				// Always one coin for player 0, whatever iEachTimeCoinIns is.
				GlobalSetting.InsertCoins(0, 1);
			}

			iButtonsInRow = 2;
			for(int i = 0; i < ManualTestKeys.Length; i++){

				if(GUILayout.Button(ManualTestKeys[i].ToString().Replace("Arrow", string.Empty), GUILayout.Width(60), GUILayout.Height(60))){

					MessageManager.instance.SendMessage("Key" + ManualTestKeys[i].ToString());
				}

				iButtonsInRow += 1;

				if(iButtonsInRow >= 10){

					GUILayout.EndHorizontal();

					// Pushes the next row to 130 pixels above the bottom of the screen.
					GUILayout.Space(Screen.height - 130);

					GUILayout.BeginHorizontal();

					iButtonsInRow = 0;
				}
			}

			for(int i = 0; i < ManualTestGetKeys.Length; i++){
				
				// RepeatButton reports true while pressed, like Input.GetKey above.
				if(GUILayout.RepeatButton(ManualTestGetKeys[i].ToString().Replace("Arrow", string.Empty), GUILayout.Width(60), GUILayout.Height(60))){
					
					MessageManager.instance.SendMessage("Key" + ManualTestGetKeys[i].ToString());								
				}	

				iButtonsInRow += 1;

				if(iButtonsInRow >= 10){
					
					GUILayout.EndHorizontal();
					
					GUILayout.Space(Screen.height - 130);
					
					GUILayout.BeginHorizontal();
					
					iButtonsInRow = 0;
				}	
			}	
		}

		GUILayout.EndHorizontal();
	}
}
