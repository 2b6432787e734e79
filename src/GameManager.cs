/*
 * Central input and settings hub, shared with other scripts through static fields. Awake makes
 * sure a framework root object exists, loads settings from INI files and turns both cameras 180
 * degrees when trueMachine is 1. Start either opens two turntable readers over JNI (mode 2 on
 * Android) or shows the on-screen BufButtons. Java listener packets raise per-player speed
 * counters, LateUpdate lowers them, and GetPlayerTurnLeft/Right compare the two directions. When
 * no reader is open, Update sets the counters straight from the BufButton or key state.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {

	public static bool[] playerTurnLeft=new bool[2],playerTurnRight=new bool[2];
	/// <summary>
	/// Speed counters, each held between 0 and 4: raised by one per turntable packet and lowered by
	/// one each frame in LateUpdate; without the turntable listener, 4 while a BufButton is held, else 0.
	/// </summary>
	public static float[] playerTurnLeftSpeed=new float[2],playerTurnRightSpeed=new float[2];
	public static int[] turnLeftSpeed=new int[2],turnRightSpeed=new int[2];
	public static bool[] playerMenuBtn=new bool[2],playerStartBtn=new bool[2];
    public static bool[] whichToStartGame = new bool[2];
    public static int[] scoreCount=new int[2];
	public static bool gameHadStart=false;
    /// <summary>
    /// Kept equal to fightTimes, in Awake and again in Update whenever fightTimes changes.
    /// </summary>
    public static int playTimeMax = 5;

	//电量低于25%会提示电池电量不够，建议充电
	public static float tipLevel=0.25f;
	//是否是真机环境
	public static int trueMachine=0;
	public static int turnTableMode = 0;
	public static int soundValue = 5;
	public static int fightTimes=5;
	public static float soundValueF=1;
    private static int canMissTimes = 2;
    private static int[] leftDownTimes=new int[2],leftUpTimes=new int[2],rightDownTimes=new int[2],rightUpTimes=new int[2],
        leftTrueTimes=new int[2],rightTrueTimes=new int[2];
	
    private GameObject backStateClone;
    public GameObject backState;

    private void Awake()
    {
        CloneScene();
        GetBackStateValue();

        // trueMachine 1 rotates each camera 180 degrees about z, so the view renders upside down.
        if (trueMachine == 1)
        {
            for (int i = 0; i < 2;i++ )
            {
                myCamera[i].transform.eulerAngles = new Vector3(0, 0, 180);
            }
        }
        playTimeMax = fightTimes;
    }
    public static GameState gameState;

    public GameObject tipChargeAll;

    public static float batteryLevel;
    public static BatteryStatus batteryState;

    private bool isScreenOn;
	// Use this for initialization
    public GameObject[] myCamera=new GameObject[2];

    void OnEnable()
    {
        // Keeps the cabinet screen awake.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

	void Start () {
        // Fixed 832x520 fullscreen resolution.
        Screen.SetResolution(832,520,true);

        if (isTestVersion)
        {
            StartCoroutine("Test");
        }
        GlobalSetting.SetGameStart();

        // The readers open only in mode 2 on Android. Every other case shows the four BufButtons
        // as the turn input.
        if (turnTableMode == 2 && Application.platform == RuntimePlatform.Android)
        {
            SecondTurnTableModeSetting();
        }
        else
        {
            left0.gameObject.SetActive(true);
            right0.gameObject.SetActive(true);
            left1.gameObject.SetActive(true);
            right1.gameObject.SetActive(true);
        }
	}

    void OnApplicationQuit()
    {
        // Uses the same condition as Start, because akeyNodeMg and bkeyNodeMg are only created
        // under it.
        if (turnTableMode == 2 && Application.platform == RuntimePlatform.Android)
        {
            akeyNodeMg.Call("close", new object[] { });
            bkeyNodeMg.Call("close", new object[] { });
        }
    }

    public static int aiLevel = 0;
    private float addTimer = 0.08f;
    private bool[] timerCanAdd = new bool[2];
    private float[] myTime = new float[2];
    private int[] leftTimes = new int[2], rightTimes = new int[2];
    void LateUpdate()
    {
        // Each counter drops by one per frame, floored at 0. A counter at 4 reaches 0 after four
        // frames with no new packet.
        playerTurnLeftSpeed[0] = playerTurnLeftSpeed[0] > 0 ? playerTurnLeftSpeed[0] - 1 : 0;
        playerTurnRightSpeed[0] = playerTurnRightSpeed[0] > 0 ? playerTurnRightSpeed[0] - 1 : 0;

        playerTurnLeftSpeed[1] = playerTurnLeftSpeed[1] > 0 ? playerTurnLeftSpeed[1] - 1 : 0;
        playerTurnRightSpeed[1] = playerTurnRightSpeed[1] > 0 ? playerTurnRightSpeed[1] - 1 : 0;
    }
    

    AndroidJavaObject akeyNodeMg;
    AndroidJavaObject adevice;
    int getValue;
    /// <summary>
    /// Kept static so the Java side calls back into a live object. onReceive writes only the static
    /// speed arrays.
    /// </summary>
    static SDKCallbackListener acls_Listener;//点击监听回调
    AndroidJavaObject bkeyNodeMg;
    AndroidJavaObject bdevice;
    static SDKCallbackListener bcls_Listener;//点击监听回调

	private void SecondTurnTableModeSetting()
	{
        acls_Listener = new SDKCallbackListener();
        // The reader gets the current activity, 1 and the listener, then opens the device path and
        // starts. After that, Java calls the listener's onReceive with the data it reads.
        akeyNodeMg = new AndroidJavaObject("com.dravalix.sensor.node.DevNodeManager", new object[] { new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"), 1, acls_Listener });//得到AndroidJavaObject实例对象akeyNodeMg
        adevice = akeyNodeMg.Call<AndroidJavaObject>("open", new object[] { "/dev/uturntable_a" });//得到AndroidJavaObject实例对象adevice
        akeyNodeMg.Call("setReadDelay", new object[] { 4 });
        akeyNodeMg.Call("start", new object[]{ });

        bcls_Listener = new SDKCallbackListener();
        bkeyNodeMg = new AndroidJavaObject("com.dravalix.sensor.node.DevNodeManager", new object[] { new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"), 1, bcls_Listener });//得到AndroidJavaObject实例对象bkeyNodeMg
        bdevice = bkeyNodeMg.Call<AndroidJavaObject>("open", new object[] { "/dev/uturntable_b" });//得到AndroidJavaObject实例对象bdevice
        bkeyNodeMg.Call("setReadDelay", new object[] { 4 });
        bkeyNodeMg.Call("start", new object[] { });

		// The turntables now drive input, so the on-screen buttons are hidden.
		left0.gameObject.SetActive(false);
		right0.gameObject.SetActive(false);
		left1.gameObject.SetActive(false);
		right1.gameObject.SetActive(false);
	}
	
	private void CloneScene()
	{
		// An object named DRAVALIX_Framework_Root is reused when present. Otherwise backState is
		// instantiated and given the prefab's name, so a later lookup finds it only if that name
		// matches.
		backStateClone = GameObject.Find("DRAVALIX_Framework_Root");
		if (backStateClone == null)
		{
		    backStateClone = Instantiate(backState);
		    backStateClone.name = backState.name;
		}	
	}

	private void GetBackStateValue()
	{
		// The defaults 3, 4 and 5 apply when PlayerSetting.ini lacks the key. The fightTimes
		// default of 3 overrides the field's initial 5.
		fightTimes = IniConfig.ReadInt("Setting","FightTimes",3,GlobalSetting.strSettingPath + "PlayerSetting.ini");
        soundValue = IniConfig.ReadInt("Setting", "SoundValue", 4, GlobalSetting.strSettingPath + "PlayerSetting.ini");
        aiLevel = IniConfig.ReadInt("Setting", "AILevel", 5, GlobalSetting.strSettingPath + "PlayerSetting.ini");

		// Machine settings come from a separate config path, with defaults trueMachine 1 and
		// turnTableMode 2.
		trueMachine = IniConfig.ReadInt("GAMEMODE","TrueMachine",1,GlobalSetting.GetConfigPath());
		turnTableMode = IniConfig.ReadInt("GAMEMODE","TurnTableMode",2,GlobalSetting.GetConfigPath());

		print("trueMachine:"+trueMachine);
		print("turnTableMode:"+turnTableMode);

	}

    /// <summary>
    /// Posts Start0BtnDown every 2 seconds, which GetStartBtn0 reads through WaitMessage. It loops
    /// until the object is disabled, and each F1 press starts another copy.
    /// </summary>
    IEnumerator Test()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            MessageManager.instance.SendMessage("Start0BtnDown", null);
        }
    }

    bool isTestVersion = false;
    private void PCTest0()
    {
        playerMenuBtn[0] = Input.GetKeyDown(KeyCode.W);
        playerStartBtn[0] = Input.GetKeyDown(KeyCode.S);

        playerTurnLeft[0] = Input.GetKey(KeyCode.A);
        playerTurnRight[0] = Input.GetKey(KeyCode.D);
    }
    private void PCTest1()
    {
        playerStartBtn[1] = Input.GetKeyDown(KeyCode.Keypad5);

        playerTurnLeft[1] = Input.GetKey(KeyCode.Keypad4);
        playerTurnRight[1] = Input.GetKey(KeyCode.Keypad6);
    }

    /// <summary>
    /// Each getter stores its result in the static array and also returns it. Key terms are true
    /// only in the frame of the press, while an axis term stays true as long as the axis reads
    /// exactly 1.
    /// </summary>
    public static bool GetMenuBtn0()
    {
        playerMenuBtn[0] = Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Menu) || 
            Input.GetAxis("MenuBtn0")==1;

        return playerMenuBtn[0];
    }

    public static bool GetStartBtn0()
    {
        playerStartBtn[0] = Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.Return) || Input.GetAxis("StartBtn0") == 1 || 
            MessageManager.instance.WaitMessage("Start0BtnDown");
        return playerStartBtn[0];
    }

    public static bool GetStartBtn1()
    {
        // Escape also counts as player 1's start. It is one of the two keys held in ExitGame.
        playerStartBtn[1] = Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Escape);
        return playerStartBtn[1];
    }

	/// <summary>
	/// Only the NotCharging status is acted on: below tipLevel (0.25) the charge tip is activated
	/// once. Other statuses leave it unchanged.
	/// </summary>
	private void TipChargeAndChanging()
	{
		switch (SystemInfo.batteryStatus) { 
		case BatteryStatus.Charging:
			break;
		case BatteryStatus.Discharging:
			break;
		case BatteryStatus.Full:
			break;
		case BatteryStatus.NotCharging:

            if (SystemInfo.batteryLevel < tipLevel)
            {

                if (!tipChargeAll.activeSelf)
                {
                    tipChargeAll.SetActive(true);
                }
            }
			break;
		case BatteryStatus.Unknown:
			break;
		}
	}

    float timer=0;
    float resetTimer=0;
    private byte[] buf;
    private void ExitGame()
    {
        // The timer starts again whenever either key is let go, so only one hold of both keys for
        // 10 seconds quits.
        if (Input.GetKey(KeyCode.Escape) && Input.GetKey(KeyCode.Menu))
        {
            timer += Time.deltaTime;

            if (timer > 10)
            {
                Application.Quit();
            }
        }
        else
        {
            timer = 0;
        }

    }

    public static bool GetPlayerTurnLeft(int index)
	{
		// A direction counts only when its counter is strictly greater, so equal counters,
		// including both at 0, report no turn. For example, left 3 and right 1 gives left true and
		// right false.
		return playerTurnLeftSpeed[index]>playerTurnRightSpeed[index];
    }

    public static bool GetPlayerTurnRight(int index)
    {
        return playerTurnRightSpeed[index] > playerTurnLeftSpeed[index];
    }

    [SerializeField]
    private BufButton left0, right0, left1, right1;

    public TextMesh stringText, boolText;

    int fightTimesTmp=-1;
    /// <summary>
    /// AndroidJavaProxy lets this class implement the Java interface IDataReceive, so Java code can
    /// call onReceive.
    /// </summary>
    class SDKCallbackListener : AndroidJavaProxy
    {
        public SDKCallbackListener() : base("com.dravalix.sensor.base.IDataReceive") { }

        public void onReceive(byte[] received, int size)
        {
            // Only the first byte is examined; size is not read. 'g' and 'l' feed player 0's left
            // and right, 'j' and 'i' feed player 1, and each packet adds 1, capped at 4.
            if (received != null && received.Length > 0)
            {
                if (received[0] == 'g')
                {
                    playerTurnLeftSpeed[0] = playerTurnLeftSpeed[0]<4 ? playerTurnLeftSpeed[0] + 1 : 4;

                }
                else if (received[0] == 'l')
                {
                    playerTurnRightSpeed[0] = playerTurnRightSpeed[0] < 4 ? playerTurnRightSpeed[0] + 1 : 4;
                }

                if (received[0] == 'j')
                {
                    playerTurnLeftSpeed[1] = playerTurnLeftSpeed[1] < 4 ? playerTurnLeftSpeed[1] + 1 : 4;

                }
                else if (received[0] == 'i')
                {
                    playerTurnRightSpeed[1] = playerTurnRightSpeed[1] < 4 ? playerTurnRightSpeed[1] + 1 : 4;
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (trueMachine == 1)
        {
            ExitGame();
        }
        // Off Android, and in mode 0 on Android, the BufButtons supply the turn state. In other
        // modes these flags are left as they are.
        if (Application.platform != RuntimePlatform.Android)
        {
            playerTurnLeft[0] = left0.BKeyDown;
            playerTurnRight[0] = right0.BKeyDown;

            playerTurnLeft[1] = left1.BKeyDown;
            playerTurnRight[1] = right1.BKeyDown;
        }
        else if (turnTableMode == 0)
        {
            playerTurnLeft[0] = left0.BKeyDown;
            playerTurnRight[0] = right0.BKeyDown;

            playerTurnLeft[1] = left1.BKeyDown;
            playerTurnRight[1] = right1.BKeyDown;
        }
        // While no reader is open, each counter is forced to 4 or 0 every frame from the bool
        // state. The LateUpdate decay to 3 still leaves a held direction ahead of the other.
        for (int i = 0; i < 2 && akeyNodeMg == null; i++)
        {
            playerTurnLeftSpeed[i] = playerTurnLeft[i] ? 4 : 0;
            playerTurnRightSpeed[i] = playerTurnRight[i] ? 4 : 0;
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            StartCoroutine("Test");
        }

        // Picks up changes to fightTimes made elsewhere, such as in the settings panel.
        if (fightTimesTmp != fightTimes)
        {
            fightTimesTmp = fightTimes;
            playTimeMax = fightTimes;
        }
        
    }
}
