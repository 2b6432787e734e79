/*
 * Shows and edits one settings panel for SettingAll. A select frame moves between the setting
 * rows, and pressing start marks the current row as being edited. Update rewrites the fight-times,
 * music-volume and AI-level texts only when a value differs from its cached copy. OnEnable resets
 * the caches to -1, so each opening redraws them. While editing, the frame turns red and
 * settingAllcs.canSetNow is true. ChangeSelectFramPos ends editing and reopens selection 0.5 s
 * after the move.
 */
using UnityEngine;
using DG.Tweening;

public class GameSetting : MonoBehaviour {

    public int pcIndex;
    public SettingAll settingAllcs;
    public Transform[] settings=new Transform[2];
    private float changeTime = 0.2f;

    private Color colorBefore = new Color(1, 1, 1, 1);
    private Color colorChose = new Color(1, 0, 0, 1);
    public MeshRenderer selectFram;

    public TextMesh timesText, soundValueText,aiLevelText;

    public bool setNow;

    public AndroidVolume androidVolumecs;
	// Use this for initialization
    void OnEnable()
    {
        setNow = false;
        // A zero-length tween snaps the frame onto the first row while keeping its own z.
        selectFram.transform.DOMove(new Vector3(settings[0].position.x, settings[0].position.y, selectFram.transform.position.z), 0, false).SetEase(Ease.InCubic);
        fightTimesTmp = -1;
        soundValueTmp = -1;
        aiLevelTmp = -1;
    }

    public void SetFramCanChoseColor()
    {
       
        selectFram.material.DOColor(colorBefore, 0);
    }

    public void ChangeSelectFramPos(int _index)
    {
        if (setNow)
        {
            setNow = false;
            selectFram.material.DOColor(colorBefore, 0);
        }
        settingAllcs.canSetNow = false;
        // The frame moves in x and y only. Selection reopens after changeTime + 0.3 = 0.5 s.
        selectFram.transform.DOMove(new Vector3(settings[_index].position.x, settings[_index].position.y, selectFram.transform.position.z), changeTime, false).SetEase(Ease.OutCubic);
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            settingAllcs.canChose = true;
        }, changeTime+0.3f));

        
    }

    int fightTimesTmp=-1;
    private float soundValueTmp=-1;
    private int aiLevelTmp = -1;
    // Update is called once per frame
	void Update () {
        if (fightTimesTmp != GameManager.fightTimes) {
            fightTimesTmp = GameManager.fightTimes;
            timesText.text = GameManager.fightTimes.ToString();
        }
        // The volume text shows the Android music stream volume, not GameManager.soundValue.
        if (soundValueTmp != androidVolumecs.GetMusicVolume())
        {
            soundValueTmp = androidVolumecs.GetMusicVolume();
            soundValueText.text = androidVolumecs.GetMusicVolume().ToString();
        }

        if (aiLevelTmp != GameManager.aiLevel)
        {
            aiLevelTmp = GameManager.aiLevel;
            aiLevelText.text = GameManager.aiLevel.ToString();
        }

        // The !setNow check makes a second start press while editing do nothing here.
        if (GameManager.GetStartBtn0()&& !setNow)
        {
            setNow = true;
            settingAllcs.canSetNow = true;
            settingAllcs.canChose = false;
            selectFram.material.DOColor(colorChose, 0.1f);

			// Only the pcIndex 0 instance reopens selection after 0.3 s and plays Sound_MBQR.
			if (pcIndex == 0)
			{
				StartCoroutine(DelayToInvoke.DelayToInvokeDo(()=>{
					settingAllcs.canChose = true;
				},0.3f));
				DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBQR",0, GameManager.soundValueF, true);
			}
        }
	}
}
