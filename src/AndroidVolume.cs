/*
 * Reads and sets the Android music stream volume through the system AudioManager, which it reaches
 * from the current Unity activity over JNI. On other platforms GetMusicVolume returns the last
 * value it read (0 before any read), and SetMusicVolume does nothing.
 */
using UnityEngine;

/// <summary>
/// Use Android Java called system services
/// http://developer.android.com/reference/android/media/AudioManager.html
/// </summary>
public class AndroidVolume : MonoBehaviour {
	const string AUDIO_SERVICE = "audio";
	const int STREAM_VOICE_CALL = 0, STREAM_SYSTEM = 1, STREAM_RING = 2,
	STREAM_MUSIC = 3, STREAM_ALARM = 4, STREAM_NOTIFICATION = 5, STREAM_DTMF = 8;

	/// <summary>
	/// Cached music volume. It persists between calls, so a non-Android call returns the previous
	/// reading.
	/// </summary>
	int current;

	public int GetMusicVolume()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			int max = 0;
			// The using block disposes the Java reference to the AudioManager after the calls.
			using (var audioManager = activity.Call<AndroidJavaObject>("getSystemService",AUDIO_SERVICE))
			{
				max = audioManager.Call<int>("getStreamMaxVolume",STREAM_MUSIC);
				current = audioManager.Call<int>("getStreamVolume",STREAM_MUSIC);
			}	
		}

		return current;
	}

	public void SetMusicVolume(int volume)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			using (var audioManager = activity.Call<AndroidJavaObject>("getSystemService",AUDIO_SERVICE))
			{
				// A flags argument of 0 sets the volume without asking Android to show its volume
				// UI.
				audioManager.Call("setStreamVolume",STREAM_MUSIC, volume, 0);
			}	
		}

	}
}
