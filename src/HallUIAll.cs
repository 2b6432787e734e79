/*
 * Holds the hall menu's references and builds its version text from INI config in Awake. While
 * enabled, it targets 60 fps and loops Music_DEMO on this object, stopping the music when
 * disabled.
 */
using UnityEngine;

public class HallUIAll : MonoBehaviour {

    public ChoseAll choseAllcs;
    public SettingAll settingAllcs;

    public GameObject[] games;

    public TextMesh verText;

    public AndroidVolume androidVolumecs;
	// Use this for initialization
	void Awake () {
        // The name list is comma-separated and indexed by iLanguage; the default holds one name per
        // language.
        string projectNamelanguages = IniConfig.ReadString("MENU", "ProjectName", "ProjectNameEn,ProjectNameCn", GlobalSetting.GetConfigReadOnlyPath());
        string[] projectNames = projectNamelanguages.Split(new char[] { ',' });
        string ver = IniConfig.ReadString("MENU", "Version", "Error", GlobalSetting.GetConfigPath());
        // GlobalSetting.iLanguage must be less than the number of names, or the index is out of
        // range.
        verText.text = projectNames[GlobalSetting.iLanguage] + ver;
	}

    private int soundValueTmp=-1;
    void OnEnable()
    {
        Application.targetFrameRate = 60;

        DRAVALIX_SoundManage.WavePlayer(gameObject, "Music_DEMO", 0, true, GameManager.soundValueF, true);
    }

    void OnDisable()
    {
        DRAVALIX_SoundManage.Stop(gameObject);
    }

}
