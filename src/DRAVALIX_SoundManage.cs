/*
 * Plays every sound through AudioSource components added to one lazily created object that is kept
 * across scenes. LoadClip finds the clip, and NewSource adds a source panned fully left or right.
 * A one-shot is destroyed when its clip ends, while music is kept per GameObject in dicMusic until
 * Stop removes it. listEffect and dicMusic are the shared state that SetAllMute walks, and
 * bAllMute is applied to each new music source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays every sound of the framework and the game: one-shot effects by clip name on channel 0
/// (left) or 1 (right), looping music per object until Stop, and a mute for all of them while the
/// menu is open. Clips come from Resources/Sounds, or first from the language folder.
/// </summary>
public class DRAVALIX_SoundManage : MonoBehaviour
{
    static DRAVALIX_SoundManage instance;

    static bool bAllMute;

    static readonly Dictionary<GameObject, AudioSource> dicMusic = new Dictionary<GameObject, AudioSource>();

    static readonly List<AudioSource> listEffect = new List<AudioSource>();

    /// <summary>
    /// Creates the holder on first use and keeps it across scene loads; Unity's null test also
    /// catches a destroyed holder, so a new one is made in that case.
    /// </summary>
    static DRAVALIX_SoundManage Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("DRAVALIX_SoundManage");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<DRAVALIX_SoundManage>();
        }
        return instance;
    }

    /// <summary>
    /// With bLanguageFolder set, the GlobalSetting.GetLangPath folder is tried first, then Sounds/
    /// plus the name; the result is null, with a warning, when neither has the clip.
    /// </summary>
    static AudioClip LoadClip(string strName, bool bLanguageFolder)
    {
        AudioClip clip = null;
        if (bLanguageFolder)
        {
            clip = Resources.Load(GlobalSetting.GetLangPath("Sounds") + strName, typeof(AudioClip)) as AudioClip;
        }
        if (clip == null)
        {
            clip = Resources.Load("Sounds/" + strName, typeof(AudioClip)) as AudioClip;
        }
        if (clip == null)
        {
            Debug.LogWarning("DRAVALIX_SoundManage: no clip " + strName);
        }
        return clip;
    }

    static AudioSource NewSource(AudioClip clip, int iChannel, float fVolume, bool loopOrNot)
    {
        AudioSource source = Instance().gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.volume = fVolume;
        source.loop = loopOrNot;
        // Channel 0 or below pans fully left and anything above fully right, so channel 2 also
        // plays right.
        source.panStereo = iChannel <= 0 ? -1 : 1;
        return source;
    }

    //播放一次音效,iChannel 0:左 1:右
    public static void PlaySoundInstance(string strName, int iChannel, float fVolume, bool bLanguageFolder = false)
    {
        AudioClip clip = LoadClip(strName, bLanguageFolder);
        if (clip == null)
        {
            return;
        }
        AudioSource source = NewSource(clip, iChannel, fVolume, false);
        source.Play();
        // Drops entries whose sources were already destroyed.
        listEffect.RemoveAll(s => s == null);
        listEffect.Add(source);
        // The source component is destroyed once the clip's length has passed.
        Destroy(source, clip.length);
    }

    //strChannels 每个字元为一个声道, 例如"01"左右都播放
    public static void PlaySoundInstance(string strName, string strChannels, float fVolume, bool bLanguageFolder = false)
    {
        foreach (char c in strChannels)
        {
            // Each character minus '0' gives the channel, so "01" plays twice: '0' on the left and
            // '1' on the right.
            PlaySoundInstance(strName, c - '0', fVolume, bLanguageFolder);
        }
    }

    //物件的背景音乐,同一首正在播放时trueSkipOrfalseReplay决定略过或重播
    public static void WavePlayer(GameObject obj, string strName, int iChannel, bool loopOrNot, float fVolume, bool trueSkipOrfalseReplay)
    {
        AudioSource source;
        if (dicMusic.TryGetValue(obj, out source) && source != null)
        {
            // Skipped only when the same clip name is still playing; otherwise the old source is
            // stopped and a new one is started.
            if (trueSkipOrfalseReplay && source.isPlaying && source.clip != null && source.clip.name == strName)
            {
                return;
            }
            Stop(obj);
        }
        AudioClip clip = LoadClip(strName, true);
        if (clip == null)
        {
            return;
        }
        source = NewSource(clip, iChannel, fVolume, loopOrNot);
        // New music takes the current mute state.
        source.mute = bAllMute;
        source.Play();
        dicMusic[obj] = source;
    }

    public static void Stop(GameObject obj)
    {
        AudioSource source;
        if (dicMusic.TryGetValue(obj, out source))
        {
            dicMusic.Remove(obj);
            if (source != null)
            {
                source.Stop();
                Destroy(source);
            }
        }
    }

    public static void SetAllMute(bool bMute)
    {
        bAllMute = bMute;
        listEffect.RemoveAll(s => s == null);
        foreach (AudioSource source in listEffect)
        {
            source.mute = bMute;
        }
        foreach (AudioSource source in dicMusic.Values)
        {
            if (source != null)
            {
                source.mute = bMute;
            }
        }
    }
}
