/*
 * Runs a settings menu from GameManager input. When canSetNow is false, left and right move
 * setIndex over needToSetCount entries and update the GameSetting frames. When canSetNow is true,
 * left and right change the selected value. canChose works as a debounce: it clears after each
 * action and is set again 0.3 s later, or 0.5 s after enabling. The menu button returns to the
 * choice screen and saves the values that changed.
 */
using System.Collections;
using UnityEngine;

public class SettingAll : MonoBehaviour
{
	public HallUIAll hallUiAllcs;

	public bool canChose;

	public int setIndex;

	public int needToSetCount = 2;

	public bool canSetNow;

	private Color colorBefore = new Color(1f, 1f, 1f, 1f);

	private Color colorChose = new Color(1f, 0f, 0f, 1f);

	private int soundValueTmp;

	private int fightTimesTmp;

	private int aiLevelTmp;

	public GameSetting[] gameSettingcs = new GameSetting[2];

	public AndroidVolume androidVolumecs;

	/// <summary>
	/// Each opening starts on the first entry and outside edit mode. It reads the device music
	/// volume into GameManager.soundValue, snapshots values for later comparison, and keeps the
	/// screen awake until OnDisable.
	/// </summary>
	private void OnEnable()
	{
		canSetNow = false;
		for (int i = 0; i < gameSettingcs.Length; i++)
		{
			gameSettingcs[i].SetFramCanChoseColor();
		}
		StartCoroutine("DelayToTrue");
		setIndex = 0;
		GameManager.soundValue = androidVolumecs.GetMusicVolume();
		soundValueTmp = GameManager.soundValue;
		fightTimesTmp = GameManager.fightTimes;
		aiLevelTmp = GameManager.aiLevel;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private IEnumerator DelayToTrue()
	{
		yield return new WaitForSeconds(0.5f);
		canChose = true;
	}

	private void OnDisable()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		StopAllCoroutines();
	}

	/// <summary>
	/// Moves the selection forward with wraparound; with needToSetCount 2, setIndex goes 0 → 1 → 0.
	/// </summary>
	private void TurnLeft()
	{
		DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBXZ", 0, GameManager.soundValueF, true);
		canChose = false;
		setIndex++;
		if (setIndex > needToSetCount - 1)
		{
			setIndex = 0;
		}
		for (int i = 0; i < gameSettingcs.Length; i++)
		{
			gameSettingcs[i].ChangeSelectFramPos(setIndex);
		}
	}

	/// <summary>
	/// Moves the selection backward with wraparound; with needToSetCount 2, setIndex goes 0 → 1.
	/// </summary>
	private void TurnRight()
	{
		DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBXZ", 0, GameManager.soundValueF, true);
		canChose = false;
		setIndex--;
		if (setIndex < 0)
		{
			setIndex = needToSetCount - 1;
		}
		for (int i = 0; i < gameSettingcs.Length; i++)
		{
			gameSettingcs[i].ChangeSelectFramPos(setIndex);
		}
	}

	private void Update()
	{
		// Start while editing leaves edit mode and recolours the frames. After 0.3 s it allows
		// input again and clears setNow on every GameSetting.
		if (GameManager.GetStartBtn0() && canSetNow && canChose)
		{
			DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBQR", 0, GameManager.soundValueF, true);
			canSetNow = false;
			canChose = false;
			for (int i = 0; i < gameSettingcs.Length; i++)
			{
				gameSettingcs[i].SetFramCanChoseColor();
			}
			base.StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate
			{
				canChose = true;
				for (int j = 0; j < gameSettingcs.Length; j++)
				{
					gameSettingcs[j].setNow = false;
				}
			}, 0.3f));
		}
		// Left lowers the selected value to a floor: fightTimes stops at 1, soundValue at 0 and
		// aiLevel at 1. Case 2 is only reached through TurnLeft or TurnRight when needToSetCount
		// is at least 3.
		if (GameManager.GetPlayerTurnLeft(0) && canChose && canSetNow)
		{
			canChose = false;
			switch (setIndex)
			{
			case 0:
				GameManager.fightTimes--;
				if (GameManager.fightTimes < 1)
				{
					GameManager.fightTimes = 1;
				}
				break;
			case 1:
				GameManager.soundValue--;
				if (GameManager.soundValue < 0)
				{
					GameManager.soundValue = 0;
				}
				// Volume changes are applied to the device right away, but they are not written to
				// the ini file on exit.
				androidVolumecs.SetMusicVolume(GameManager.soundValue);
				break;
			case 2:
				GameManager.aiLevel--;
				if (GameManager.aiLevel < 1)
				{
					GameManager.aiLevel = 1;
				}
				break;
			}
			base.StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate
			{
				canChose = true;
			}, 0.3f));
		}
		// Right raises the selected value to a cap of 99, 15 or 10. For example, soundValue 15
		// stays 15 on another press.
		if (GameManager.GetPlayerTurnRight(0) && canChose && canSetNow)
		{
			canChose = false;
			switch (setIndex)
			{
			case 0:
				GameManager.fightTimes++;
				if (GameManager.fightTimes > 99)
				{
					GameManager.fightTimes = 99;
				}
				break;
			case 1:
				GameManager.soundValue++;
				if (GameManager.soundValue > 15)
				{
					GameManager.soundValue = 15;
				}
				androidVolumecs.SetMusicVolume(GameManager.soundValue);
				break;
			case 2:
				GameManager.aiLevel++;
				if (GameManager.aiLevel > 10)
				{
					GameManager.aiLevel = 10;
				}
				break;
			}
			base.StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate
			{
				canChose = true;
			}, 0.3f));
		}
		// Deactivating this object runs OnDisable, which stops pending coroutines and restores the
		// sleep timeout. Only fightTimes and aiLevel that differ from the OnEnable snapshot are
		// written.
		if (GameManager.GetMenuBtn0() && canChose)
		{
			DRAVALIX_SoundManage.PlaySoundInstance("Sound_MBQR", 0, GameManager.soundValueF, true);
			canChose = false;
			hallUiAllcs.choseAllcs.gameObject.SetActive(true);
			base.gameObject.SetActive(value: false);
			if (fightTimesTmp != GameManager.fightTimes)
			{
				IniConfig.Write("Setting", "FightTimes", GameManager.fightTimes, GlobalSetting.strSettingPath + "PlayerSetting.ini");
			}
			if (aiLevelTmp != GameManager.aiLevel)
			{
				IniConfig.Write("Setting", "AILevel", GameManager.aiLevel, GlobalSetting.strSettingPath + "PlayerSetting.ini");
			}
		}
		// The earlier branches clear canChose, so a press already handled this frame cannot also
		// move the selection.
		if (GameManager.GetPlayerTurnLeft(0) && canChose && !canSetNow)
		{
			canSetNow = false;
			TurnLeft();
		}
		if (GameManager.GetPlayerTurnRight(0) && canChose && !canSetNow)
		{
			canSetNow = false;
			TurnRight();
		}
	}
}
