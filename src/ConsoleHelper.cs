/*
 * Shows an in-game log window drawn with IMGUI, toggled by Shift plus backquote. The kept instance
 * subscribes to Application.logMessageReceived, and each message, stack trace and type is stored
 * with a parallel flag that controls whether its trace is shown. Static print and PrintEditor
 * queue text under a lock, and Update replays it through Debug.Log, so it comes back in through
 * HandleLog. Only the first instance survives and persists across scenes, and the list is cleared
 * every 1200 seconds while enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConsoleHelper : MonoBehaviour
{
	private struct Log
	{
		public string message;

		public string stackTrace;

		public LogType type;
	}

	private bool bValid;

	private bool restrictLogCount;

	private int maxLogs = 1000;

	private readonly List<Log> logs = new List<Log>();

	private Vector2 scrollPosition;

	public bool visible;

	private bool collapse;

	private static readonly Dictionary<LogType, Color> logTypeColors;

	private const string windowTitle = "Console";

	private const int margin = 20;

	private readonly Rect titleBarRect = new Rect(0f, 0f, 10000f, 20f);

	private Rect windowRect = new Rect(margin, margin, Screen.width - 40, Screen.height - 40);

	private static readonly GUIContent clearLabel;

	private static readonly GUIContent collapseLabel;

	public static ConsoleHelper instance;

	/// <summary>
	/// Must stay the same length as logs, because index i in both refers to one entry; every add,
	/// clear and trim changes both.
	/// </summary>
	private List<bool> logsShowStackTrace = new List<bool>();

	private List<string> listStrInfo = new List<string>(100);

	private GUIStyle _logTextGs;

	private GUIStyle _btnGuiStyle;

	private void Awake()
	{
		// bValid is only set on the kept instance, so a duplicate never hooks or unhooks the log
		// callback.
		if (instance != null)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			bValid = true;
			instance = this;
			_logTextGs = new GUIStyle
			{
				fontSize = 15
			};
			_btnGuiStyle = new GUIStyle
			{
				fontSize = 15
			};
			Object.DontDestroyOnLoad(base.gameObject);
		}
	}

	private void OnEnable()
	{
		if (bValid)
		{
			Application.logMessageReceived += HandleLog;
		}
		StartCoroutine("DelayClear");
	}

	private void OnDisable()
	{
		if (bValid)
		{
			Application.logMessageReceived -= HandleLog;
		}
	}

	private IEnumerator DelayClear()
	{
		WaitForSeconds waiting20minute = new WaitForSeconds(1200f);
		while (true)
		{
			yield return waiting20minute;
			ClearAll();
		}
	}

	private void Update()
	{
		bool keyDown = Input.GetKeyDown(KeyCode.BackQuote);
		bool shiftHeld = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
		if (shiftHeld && keyDown)
		{
			visible = !visible;
		}
		// Queued text is logged here, which routes it back into HandleLog as a LogType.Log entry.
		if (listStrInfo.Count > 0)
		{
			lock (listStrInfo)
			{
				int count = listStrInfo.Count;
				for (int i = 0; i < count; i++)
				{
					Debug.Log(listStrInfo[i]);
				}
				listStrInfo.Clear();
			}
		}
	}

	private void OnGUI()
	{
		if (visible)
		{
			// The returned rect is stored back, so a dragged window keeps its new position on
			// later frames.
			windowRect = GUILayout.Window(123456, windowRect, DrawConsoleWindow, windowTitle);
		}
	}

	private void DrawConsoleWindow(int windowID)
	{
		DrawLogsList();
		DrawToolbar();
		// The window can only be dragged by its top 20 pixels.
		GUI.DragWindow(titleBarRect);
	}

	private void DrawLogsList()
	{
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		for (int i = 0; i < logs.Count; i++)
		{
			Log log = logs[i];
			// Collapse compares each entry only with the entry just before it, so A, A, B, A is
			// shown as A, B, A.
			if (collapse && i > 0)
			{
				string message = logs[i - 1].message;
				if (log.message == message)
				{
					continue;
				}
			}
			// The static table has a colour for all five LogType values, and the shared styles are
			// recoloured before each row is drawn.
			_logTextGs.normal.textColor = logTypeColors[log.type];
			GUI.contentColor = logTypeColors[log.type];
			_btnGuiStyle.normal.textColor = logTypeColors[log.type];
			// Clicking a message toggles the stack trace flag at the same index.
			if (GUILayout.Button(log.message, _btnGuiStyle))
			{
				logsShowStackTrace[i] = !logsShowStackTrace[i];
			}
			if (logsShowStackTrace[i])
			{
				GUILayout.Label(log.stackTrace, _logTextGs);
			}
		}
		GUILayout.EndScrollView();
		GUI.contentColor = Color.white;
	}

	public void ClearAll()
	{
		logs.Clear();
		logsShowStackTrace.Clear();
	}

	private void DrawToolbar()
	{
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(clearLabel))
		{
			logs.Clear();
			logsShowStackTrace.Clear();
		}
		collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(expand: false));
		GUILayout.EndHorizontal();
	}

	private void HandleLog(string message, string stackTrace, LogType type)
	{
		logs.Add(new Log
		{
			message = message,
			stackTrace = stackTrace,
			type = type
		});
		logsShowStackTrace.Add(item: false);
		TrimExcessLogs();
	}

	private void TrimExcessLogs()
	{
		if (restrictLogCount)
		{
			// Oldest entries are dropped first. For example, 1005 logs with maxLogs 1000 remove 5
			// from the front, but only when restrictLogCount is set.
			int excess = Mathf.Max(logs.Count - maxLogs, 0);
			if (excess != 0)
			{
				logs.RemoveRange(0, excess);
				logsShowStackTrace.RemoveRange(0, excess);
			}
		}
	}

	/// <summary>
	/// The lock guards the queue that Update drains, so callers on other threads can add text.
	/// Nothing is queued when there is no instance or the text is empty.
	/// </summary>
	public static void print(string strText)
	{
		if (!(instance == null) && !strText.Equals(string.Empty))
		{
			lock (instance.listStrInfo)
			{
				instance.listStrInfo.Add(strText);
			}
		}
	}

	/// <summary>
	/// Same as print, but only when running in the editor; it also skips null text.
	/// </summary>
	public static void PrintEditor(string strText)
	{
		if (!(instance == null) && Application.isEditor && !string.IsNullOrEmpty(strText))
		{
			lock (instance.listStrInfo)
			{
				instance.listStrInfo.Add(strText);
			}
		}
	}

	static ConsoleHelper()
	{
		logTypeColors = new Dictionary<LogType, Color>();
		logTypeColors.Add(LogType.Log, Color.white);
		logTypeColors.Add(LogType.Error, Color.red);
		logTypeColors.Add(LogType.Exception, Color.red);
		logTypeColors.Add(LogType.Assert, Color.white);
		logTypeColors.Add(LogType.Warning, Color.yellow);
		clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
		collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
		instance = null;
	}
}
