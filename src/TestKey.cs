/*
 * Drives an input and screen test view. It reads turnTableMode from the config. In mode 2 on
 * Android, it opens a device node through a Java manager and polls its latest data every frame,
 * logging four recognised codes. OnGUI logs keyboard events, with labels that depend on the mode.
 * Holding Escape for over 3 s quits. Three Menu presses within a 2 s window run a colour cycle on
 * bgRender while the console is hidden, and looping demo music starts 0.35 s after Start.
 */
using System.Collections;
using UnityEngine;

public class TestKey : MonoBehaviour
{
	public ConsoleHelper consoleHelpercs;

	public MeshRenderer bgRender;

	public GameObject testTipWord;

	private string[] keys = new string[1] { "KEYCODE_MENU" };

	private AndroidJavaObject keyNodeMg;

	private AndroidJavaObject device;

	private AndroidJavaObject deviceList;

	private bool testingScreen;

	private float t;

	private float timer;

	private int times;

	private byte[] buf;

	private float btwTimer = 2f;

	private AndroidJavaObject data;

	public static int turnTableMode = 0;

	private void Start()
	{
		// Read from the GAMEMODE section with a default of 0; OnGUI, Update and OnApplicationQuit
		// all branch on this value.
		turnTableMode = IniConfig.ReadInt("GAMEMODE", "TurnTableMode", 0, GlobalSetting.GetConfigPath());
		print("turnTableMode:" + turnTableMode);
		if (turnTableMode == 2 && Application.platform == RuntimePlatform.Android)
		{
			// The Java manager is only created in mode 2 on Android. Every later use sits behind
			// the same check, so elsewhere keyNodeMg stays null and is not touched.
			keyNodeMg = new AndroidJavaObject("com.dravalix.sensor.node.DevNodeManager", new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"), 1);
			device = keyNodeMg.Call<AndroidJavaObject>("open", new object[1] { "/dev/uturntable" });
			keyNodeMg.Call("setReadDelay", 10);
			keyNodeMg.Call("start");
		}
		StartCoroutine("DelayPlayTestSound");
	}

	private IEnumerator DelayPlayTestSound()
	{
		yield return new WaitForSeconds(0.35f);
		DRAVALIX_SoundManage.WavePlayer(base.gameObject, "Music_DEMO", 0, loopOrNot: true, 1f, trueSkipOrfalseReplay: true);
	}

	/// <summary>
	/// Hides the console, then shows red, green, blue and yellow for btwTimer (2 s) each, about 8 s
	/// in all. It then restores black and resets the Menu counter so a later triple press can run
	/// it again.
	/// </summary>
	private IEnumerator TestScreenColor()
	{
		testTipWord.SetActive(value: true);
		consoleHelpercs.visible = false;
		// Waits one frame before the first colour.
		yield return 1;
		bgRender.material.color = Color.red;
		yield return new WaitForSeconds(btwTimer);
		bgRender.material.color = Color.green;
		yield return new WaitForSeconds(btwTimer);
		bgRender.material.color = Color.blue;
		yield return new WaitForSeconds(btwTimer);
		bgRender.material.color = Color.yellow;
		yield return new WaitForSeconds(btwTimer);
		consoleHelpercs.visible = true;
		bgRender.material.color = Color.black;
		testTipWord.SetActive(value: false);
		testingScreen = false;
		times = 0;
		timer = 0f;
	}

	private void OnGUI()
	{
		Event current = Event.current;
		// Only key events go on. OnGUI can receive several events per frame, and each key down or
		// up gets its own line, with rawType showing which.
		if (!current.isKey)
		{
			return;
		}
		// Mode 0 labels the arrows, Menu, Return and Escape, and logs any other key plainly. Other
		// modes log only Menu, Return and Escape.
		if (turnTableMode == 0)
		{
			if (current.keyCode == KeyCode.LeftArrow)
			{
				Debug.Log(string.Format("<color=red>{0}</color>", "key:" + current.keyCode + "    玩家2向左      " + current.rawType));
			}
			else if (current.keyCode == KeyCode.RightArrow)
			{
				Debug.Log(string.Format("<color=cyan>{0}</color>", "key:" + current.keyCode + "   玩家2向右      " + current.rawType));
			}
			else if (current.keyCode == KeyCode.UpArrow)
			{
				Debug.Log(string.Format("<color=blue>{0}</color>", "key:" + current.keyCode + "   玩家1向左     " + current.rawType));
			}
			else if (current.keyCode == KeyCode.DownArrow)
			{
				Debug.Log(string.Format("<color=yellow>{0}</color>", "key:" + current.keyCode + " 玩家1向右      " + current.rawType));
			}
			else if (current.keyCode == KeyCode.Menu)
			{
				Debug.Log("key:" + current.keyCode + "    菜单按钮      " + current.rawType);
			}
			else if (current.keyCode == KeyCode.Return)
			{
				Debug.Log("key:" + current.keyCode + "    玩家1发射按钮      " + current.rawType);
			}
			else if (current.keyCode == KeyCode.Escape)
			{
				Debug.Log("key:" + current.keyCode + "    玩家2发射按钮      " + current.rawType);
			}
			else
			{
				Debug.Log("key:" + current.keyCode + "      " + current.rawType);
			}
		}
		else
		{
			if (current.keyCode == KeyCode.Menu)
			{
				Debug.Log("key:" + current.keyCode + "    菜单按钮      " + current.rawType);
			}
			else if (current.keyCode == KeyCode.Return)
			{
				Debug.Log("key:" + current.keyCode + "    玩家1发射按钮      " + current.rawType);
			}
			else if (current.keyCode == KeyCode.Escape)
			{
				Debug.Log("key:" + current.keyCode + "    玩家2发射按钮      " + current.rawType);
			}
		}
	}

	/// <summary>
	/// Closes the node under the same mode and platform check used when opening it.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (turnTableMode == 2 && Application.platform == RuntimePlatform.Android)
		{
			keyNodeMg.Call("close");
		}
	}

	private void Update()
	{
		if (turnTableMode == 2 && Application.platform == RuntimePlatform.Android)
		{
			// The latest data is read every frame; a first byte of 0 is skipped, and values other
			// than the four checked are ignored.
			buf = keyNodeMg.Call<byte[]>("readLastData");
			if (buf != null && buf[0] > 0)
			{
				if (buf[0] == 103)
				{
					Debug.Log(string.Format("<color=red>{0}</color>", "    玩家1向左      "));
				}
				else if (buf[0] == 108)
				{
					Debug.Log(string.Format("<color=cyan>{0}</color>", "  玩家1向右      "));
				}
				else if (buf[0] == 106)
				{
					Debug.Log(string.Format("<color=blue>{0}</color>", "   玩家2向左     "));
				}
				else if (buf[0] == 105)
				{
					Debug.Log(string.Format("<color=yellow>{0}</color>", " 玩家2向右      "));
				}
			}
		}
		if (Input.GetKey(KeyCode.Escape))
		{
			// t starts again at each release, so only one Escape hold of 3 s quits.
			t += Time.deltaTime;
			if (t > 3f)
			{
				Application.Quit();
			}
		}
		else
		{
			t = 0f;
		}
		// The counter lasts 2 s from the first press. For example, presses at 0, 0.8 and 1.5 s
		// reach 3 and start the test, while a third press at 2.1 s comes after the reset and
		// counts as 1.
		if (times > 0)
		{
			timer += Time.deltaTime;
			if (timer > 2f)
			{
				times = 0;
				timer = 0f;
			}
		}
		if (Input.GetKeyDown(KeyCode.Menu))
		{
			times++;
			// testingScreen blocks a second run while one is in progress; the coroutine clears it
			// when it ends.
			if (times >= 3 && !testingScreen)
			{
				testingScreen = true;
				StartCoroutine("TestScreenColor");
			}
		}
	}
}
