/*
 * Plays named audio clips loaded from Resources in one of three ways, chosen by the Sound's type.
 * Sound effects go to DRAVALIX_SoundManage with a side taken from channelPan. Exclusive sounds
 * share two AudioSources that swap roles and crossfade, and a request below the current priority
 * is ignored. Each BGM gets a new looping AudioSource kept in extraAudios. StopSound fades out the
 * matching source, and both the crossfade and the fade-out set the priority back to Level1 when
 * they finish.
 */
using UnityEngine;
using System.Collections;
//针对一种声音的播放
[System.Serializable]
public class Sound {
	public string name;
	public SoundType soundType;
	public PriorityLevel priorityLevel;
	public float maxVolume = 1.0F;
	public Sound(string name,SoundType soundType,float maxVolume = 1,PriorityLevel priority = PriorityLevel.Level1)
	{
		this.name = name;
		this.soundType = soundType;
		this.maxVolume = maxVolume;
		this.priorityLevel = priority;
	}
}
//UNIS所有声音只能通过该脚本播放啊
public class RealtimeSoundManager : MonoBehaviour{
	private AudioSource activeAudio;//当前在播放声音的audioSource
	private AudioSource inactiveAudio;//当前没有播放声音

    public float channelPan;
    private string pathPrefix;

	private ArrayList extraAudios = new	ArrayList();//播出的额外声音
	private PriorityLevel currPriority = PriorityLevel.Level1;
	private Coroutine changeSound;// the exclusive sound's crossfade and wait, stopped when another starts
	void Start () {//活跃和非活跃
		AudioSource[]  tempAudios = GetComponents<AudioSource>();
        pathPrefix = GlobalSetting.iLanguage == 0 ? "Sounds_EN/" : "Sounds_CN/";

        // The object needs at least two AudioSource components; the first starts as active and the
        // second as inactive.
        activeAudio = tempAudios [0];
		inactiveAudio = tempAudios [1];

		// With two players the preset channelPan is kept; otherwise it is forced to 0, the centre.
		if(GlobalSetting.iTotalPlayers == 2)
		{
			activeAudio.panStereo = inactiveAudio.panStereo = channelPan;
		}
		else{
			activeAudio.panStereo = inactiveAudio.panStereo = this.channelPan = 0;
		}
		inactiveAudio.volume = 0;
    }
    //播出声音
    public void PlaySound(Sound info)
	{
		AudioClip audioClip = GetClip(info.name);

		if (audioClip == null) {
			return;
		}
		switch (info.soundType) {
    //----------------------当前SOUND，所有音源都会扩散播放-----------
		    case SoundType.SoundEffect:
					// A channelPan of 0 or less sends the effect to side 0, and any positive value
					// sends it to side 1.
					DRAVALIX_SoundManage.PlaySoundInstance (info.name, (channelPan <= 0) ? 0 : 1, info.maxVolume, true);//channelPan,0:Left;0~0.5~1:Left~Right
			break;
		case SoundType.Exclusive://互斥按优先级播放
		{
			//中止庆祝声的声音，添加此目的是为了当庆祝声音结束时，播放击墙声时便不会将被停止
			if (info.priorityLevel >= currPriority) {
				// Stops any fade-out and the running crossfade, so neither can lower the volume or
				// reset currPriority partway through.
				StopCoroutine("StopSoundSoftly");
				if (changeSound != null) StopCoroutine(changeSound);
				//当没有播放时直接播放
                if (!activeAudio.isPlaying && !inactiveAudio.isPlaying) {
					changeSound = StartCoroutine (ChangeSound(audioClip,info.maxVolume,false));
				}
				else {//当活跃状态可以播放时切换活跃状态
					// After the swap, the source that was playing becomes inactive and ChangeSound
					// fades it out while the new clip fades in on the other source.
					AudioSource temp = activeAudio;
					activeAudio = inactiveAudio;
					inactiveAudio = temp;
					changeSound = StartCoroutine(ChangeSound(audioClip,info.maxVolume,true));
				}
				currPriority = info.priorityLevel;
			}
		}
		break;
		case SoundType.BGM://BGM会创建一个新声音源，边播边扩散
			{
				// Every BGM call adds another AudioSource component, and it stays until a
				// StopSound call removes it.
				AudioSource audioTemp = gameObject.AddComponent<AudioSource>();
				audioTemp.clip = audioClip;
				audioTemp.panStereo = this.channelPan;
				audioTemp.volume = info.maxVolume;
				audioTemp.loop = true;
				audioTemp.Play();
				extraAudios.Add(audioTemp);
			}
		break;
		}
	}

	public void StopSound(string soundName)
	{
		// Only the first source whose clip name matches is stopped. StopAllCoroutines also ends
		// any crossfade or fade that is already running.
		if (activeAudio.clip != null && activeAudio.clip.name.Equals(soundName)) {
			StopAllCoroutines();
			StartCoroutine("StopSoundSoftly",activeAudio);
			return;
		}
		else if (inactiveAudio.clip!= null && inactiveAudio.clip.name.Equals(soundName)) {
			StopAllCoroutines();
			StartCoroutine("StopSoundSoftly",inactiveAudio);
			return;
		}
		for(int i=0;i<extraAudios.Count;i++)
		{
			AudioSource audio = extraAudios[i] as AudioSource;
			if(audio.clip != null && audio.clip.name.Equals(soundName))
			{
				// The component is destroyed after 2 seconds, which gives StopSoundSoftly time for
				// its fade of about 1.4 s. The entry leaves extraAudios at once.
				Destroy(audio,2);
				StartCoroutine("StopSoundSoftly",audio);
				extraAudios.RemoveAt(i);
				break;
			}
		}
	}
	//停止所有声音
	public void StopSound()
	{
		StopAllCoroutines();
		StartCoroutine("StopSoundSoftly",activeAudio);
		StartCoroutine("StopSoundSoftly",inactiveAudio);
		foreach(AudioSource audio in extraAudios)
		{
			// Extra sources are destroyed at once, without a fade.
			Destroy(audio);
		}
		extraAudios.Clear();
	}
    //获取音乐
    private AudioClip GetClip(string clipName)
	{//更新，可以存放到指定文件夹下面
		// Looks in Sounds/ first and then in the language folder chosen in Start. If neither holds
		// the clip, it returns null and PlaySound does nothing.
		AudioClip clip = Resources.Load("Sounds/"+clipName) as AudioClip;
		if(clip == null)
        {
		    clip = Resources.Load(pathPrefix+clipName) as AudioClip;
        }
		return clip;
	}
	//处理切换
	IEnumerator ChangeSound(AudioClip clip,float maxVolume,bool isGradual)
	{
		activeAudio.clip = clip;
		activeAudio.Play();
		if(isGradual){//处理渐变
			activeAudio.volume = 0;
			float maxVolumeOfInactive = inactiveAudio.volume;
			// Ten steps 0.1 s apart take about one second. With maxVolume 0.8, for example, the
			// new source rises by 0.08 per step to 0.8 while the old one falls by a tenth of its
			// starting volume each step, down to 0.
			for(int i=0;i<10;i++)
			{
				inactiveAudio.volume -= maxVolumeOfInactive*0.1F;
				activeAudio.volume += maxVolume*0.1F;
				yield return new WaitForSeconds(0.1F);
			}
		}
		else{
			activeAudio.volume = maxVolume;
		}
		// Waits out the rest of the clip before dropping currPriority to Level1, so lower-priority
		// sounds stay blocked until then.
		yield return new WaitForSeconds (activeAudio.clip.length - activeAudio.time);
		currPriority = PriorityLevel.Level1;
	}

	IEnumerator StopSoundSoftly(AudioSource aimAudio){
		float currVolume = aimAudio.volume;
		// Starting from volume 1, the volume steps through 1, 0.85 and on down to 0.1: seven waits
		// of 0.2 s, about 1.4 s, before Stop.
		while (currVolume >= 0) {
			aimAudio.volume = currVolume;
			yield return new WaitForSeconds(0.2F);
			currVolume -= 0.15F;
		}
		aimAudio.Stop ();
		currPriority = PriorityLevel.Level1;
	}

}
