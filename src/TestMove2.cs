/*
 * Moves a marker from turntable node data on Android. The first byte of the latest read is
 * compared with leftValue and rightValue: a match sets the direction and colours myRender, and a
 * zero byte stops the marker. Two InputFields tune moveSpeed and the node's read delay, movement
 * is limited near y of ±3.5, and the frame rate is capped at 45.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestMove2 : MonoBehaviour
{
	public int whichPlayer;

	public int leftValue;

	public int rightValue;

	private bool turnLeft;

	private bool turnRight;

	public MeshRenderer myRender;

	private AndroidJavaObject keyNodeMg;

	private AndroidJavaObject data;

	private AndroidJavaObject device;

	private AndroidJavaObject deviceList;

	private int getValue;

	public float moveSpeed = 13f;

	public InputField moveSpeedInput;

	public InputField delayInput;

	private byte[] buf;

	public int readDelay = 1;

	private int readDelayTmp = 1;

	private void Start()
	{
		Application.targetFrameRate = 45;
		if (Application.platform == RuntimePlatform.Android)
		{
			keyNodeMg = new AndroidJavaObject("com.dravalix.sensor.node.DevNodeManager", new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"), 1);
			device = keyNodeMg.Call<AndroidJavaObject>("open", new object[1] { "/dev/uturntable" });
			keyNodeMg.Call("setReadDelay", 10);
			keyNodeMg.Call("start");
		}
		moveSpeedInput.onEndEdit.AddListener(MoveSpeedEndValue);
		delayInput.onEndEdit.AddListener(DelayEndValue);
	}

	private void OnApplicationQuit()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			keyNodeMg.Call("close");
		}
	}

	public void MoveSpeedEndValue(string input)
	{
		if (input != null)
		{
			moveSpeed = int.Parse(input);
			print("speed:" + input);
		}
	}

	public void DelayEndValue(string input)
	{
		// Only the instance with whichPlayer 0 applies the typed delay, and only to its own node
		// manager.
		if (input != null && whichPlayer == 0)
		{
			readDelay = int.Parse(input);
			if (Application.platform == RuntimePlatform.Android)
			{
				keyNodeMg.Call("setReadDelay", readDelay);
			}
			print("delay:" + input);
		}
	}

	private void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			buf = keyNodeMg.Call<byte[]>("readLastData");
			if (buf != null)
			{
				if (buf[0] > 0)
				{
					// A non-zero byte matching neither value leaves the previous direction in
					// place, so the marker keeps moving.
					if (buf[0] == leftValue)
					{
						turnLeft = true;
						turnRight = false;
						myRender.material.color = Color.red;
					}
					else if (buf[0] == rightValue)
					{
						turnLeft = false;
						turnRight = true;
						myRender.material.color = Color.green;
					}
				}
				else
				{
					// A zero first byte clears both directions, which stops the marker.
					turnLeft = (turnRight = false);
				}
			}
		}
		if (turnLeft)
		{
			// The bound is checked before moving, so the last step can pass 3.5. At speed 13 and
			// 45 fps, one step is about 0.29.
			if (base.transform.position.y < 3.5f)
			{
				base.transform.Translate(Vector3.up * Time.deltaTime * moveSpeed);
			}
		}
		else if (turnRight && base.transform.position.y > -3.5f)
		{
			base.transform.Translate(Vector3.down * Time.deltaTime * moveSpeed);
		}
	}
}
