/*
 * Drives a game-selection carousel for player 0. A turn steps gameIndex through gameTex and
 * showIndex through 0..2, both in the same direction, then tells each ChoseGame to re-animate.
 * canChose gates all input: every action clears it, and it is set again 0.5 s after enabling or by
 * the ChoseGame with pcIndex 0 once its tween ends. The menu button swaps to the settings panel. A
 * start button records which player pressed it, then after 0.3 s activates games[gameIndex] and
 * hides the hall UI.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ChoseAll : MonoBehaviour {

    public HallUIAll hallUiAllcs;

    /// <summary>
    /// Carousel layout index kept in 0..2 and read by ChoseGame. Value 1 is the layout where each
    /// picture sits at its starting position.
    /// </summary>
    public int showIndex = 1;
    public ChoseGame[] choseGamecs=new ChoseGame[2];

    public bool canChose;

    public int gameIndex;

    public Texture2D[] gameTex;
	// Use this for initialization
	void Awake () {
	
	}

    void OnEnable()
    {
        StartCoroutine("DelayToTrue");
        // Returns screen sleep to the device setting, undoing the NeverSleep that GameManager sets
        // when enabled.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    IEnumerator DelayToTrue()
    {
        yield return new WaitForSeconds(0.5f);
        canChose = true;
    }

    void OnDisable()
    {
        // Cancels a pending DelayToTrue or DelayToStartGame, so hiding the panel cannot later
        // reopen input or start a game.
        StopAllCoroutines();
    }

    void TurnLeft()
    {
        DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBXZ",0, GameManager.soundValueF, true);
        canChose = false;
        gameIndex++;
        // Wraps to the first texture. For example, with 4 textures, index 3 + 1 = 4 becomes 0.
        if (gameIndex > gameTex.Length - 1)
        {
            gameIndex = 0;
        }
        showIndex++;
        if (showIndex > 2)
        {
            showIndex = 0;
        }
        for (int i = 0; i < choseGamecs.Length;i++)
        {
            choseGamecs[i].ChangeScaleAndPos();
        }
    }

    void TurnRight()
    {
        canChose = false;
        DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBXZ", 0, GameManager.soundValueF, true);
        gameIndex--;
        // Wraps to the last texture. For example, with 4 textures, index 0 - 1 becomes 3.
        if (gameIndex <0)
        {
            gameIndex = gameTex.Length-1;
        }
        showIndex--;
        if (showIndex < 0)
        {
            showIndex = 2;
        }
        for (int i = 0; i < choseGamecs.Length; i++)
        {
            choseGamecs[i].ChangeScaleAndPos();
        }
    }

    IEnumerator DelayToStartGame()
    {
        yield return new WaitForSeconds(0.3f);
        // gameIndex counts over gameTex but indexes games here, so games needs at least as many
        // entries as gameTex.
        hallUiAllcs.games[gameIndex].SetActive(true);
        hallUiAllcs.gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
        if (GameManager.GetPlayerTurnLeft(0) && canChose)
        {
            TurnLeft();
        }
        if (GameManager.GetPlayerTurnRight(0) && canChose)
        {
            TurnRight();
        }

        if (GameManager.GetMenuBtn0()&&canChose)
        {
            DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBQR", 0, GameManager.soundValueF, true);
            canChose = false;

            hallUiAllcs.settingAllcs.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

        // canChose is cleared below, so only one start is handled until the panel is shown again.
        if ((GameManager.GetStartBtn0()&&canChose) || (GameManager.GetStartBtn1()&&canChose))
        {
            // The button is read again to choose the player. When it reports pressed, index 0 is
            // set; otherwise index 1 is set.
            if (GameManager.GetStartBtn0())
            {
                GameManager.whichToStartGame[0] = true;
            }
            else
            {
                GameManager.whichToStartGame[1] = true;
            }
            
            DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBQR", 0, GameManager.soundValueF, true);
            canChose = false;
            StartCoroutine("DelayToStartGame");
        }
	}
}
