/*
 * Runs one game mode. On enable it keeps the screen awake, targets 60 fps, in game 1 picks a box
 * texture and shows the scene, and loops the "BG" music for whichGame. The menu button ends the
 * match and returns to the hall.
 */
using UnityEngine;

public class GameAll0 : MonoBehaviour {

    #region
    public int whichGame;
    public UIAll0 uiAllcs;
    public SceneAll0 sceneAllcs;
    #endregion

    void OnEnable()
    {
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
        UnityEngine.Application.targetFrameRate = 60;
        if (whichGame == 1)
        {
            sceneAllcs.boxMovecs.ChangeBoxTex();
            sceneAllcs.gameObject.SetActive(true);
        }
        DRAVALIX_SoundManage.WavePlayer(gameObject, "BG" + whichGame, 0, true, GameManager.soundValueF, true);
    }

    void OnDisable()
    {
        UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
        DRAVALIX_SoundManage.Stop(gameObject);
    }
    void Update()
    {
        if (GameManager.GetMenuBtn0())
        {
            DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBQR", 0, GameManager.soundValueF, true);
            GameManager.gameState = GameState.over;
            sceneAllcs.hallUIAllcs.gameObject.SetActive(true);
            // Disabling runs OnDisable, which restores the sleep setting and stops the music.
            gameObject.SetActive(false);
        }
    }
}
