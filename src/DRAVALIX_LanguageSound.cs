/*
 * Swaps the AudioSource clip for the same-named clip under the current language's Sounds resource
 * path. The original clip is kept if none is found.
 */
using UnityEngine;
public class DRAVALIX_LanguageSound : MonoBehaviour {

	void Awake () {
        AudioSource voice = GetComponent<AudioSource>();
        if (voice != null && voice.clip != null)
        {
            string filePath = GlobalSetting.GetLangPath("Sounds");
            string soundName = voice.clip.name;

            AudioClip loadClip = Resources.Load(filePath + soundName, typeof(AudioClip)) as AudioClip;
            if (loadClip != null)
            {
                voice.clip = loadClip;
            }
        }
    }

    void Start () {
	
	}

    private void OnDestroy()
    {
        Resources.UnloadUnusedAssets();//主要为了卸载一些例如默认背景图以及Start界面的背景图等等小资源。
    }
}
