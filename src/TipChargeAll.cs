/*
 * Shows battery state on Android. BatteryUpdate starts on each enable and loops about every 1.1 s.
 * On each pass it reads a battery-presence file, then shows either a plug icon or the level text,
 * a cut bar and a charging symbol. Low-battery warnings run in TipCharging, and hadTip keeps only
 * one running at a time. Charging, or a level in the middle band, cancels the warning. OnDisable
 * stops all coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class TipChargeAll : MonoBehaviour {
	public GameObject tipChargeP;
	public Texture2D[] chargeTex;
	private bool hadDelayFalse;
	private bool hadShowFlash;
	private bool hadTip;
	private float velocity;
	public TextMesh text;
	public GameObject batteryLowWord;
	public GameObject batteryCharging;
	public GameObject chargingPlugUI;
	public MeshRenderer batteryRender;
	public GameObject batteryBG;
	public GameObject hallUIAll;
	private float t;

	string batteryExistPath = "/sys/class/power_supply/battery/batexist";
	/// <summary>
	/// Holds the last line read successfully; a failed read leaves the previous value in place.
	/// </summary>
	string readLine = string.Empty;
	
	void OnEnable()
	{
		hadTip = false;
		hadDelayFalse = false;
		hadShowFlash = false;
		// Started on each enable, since OnDisable stops it.
		if(Application.platform == RuntimePlatform.Android){
			// On other platforms the battery display is never activated.
			StartCoroutine("BatteryUpdate");
		}
	}
	
	void Start () {
	}
	
	void OnDisable()
	{
		hadShowFlash = false;
		hadDelayFalse = false;
		StopAllCoroutines();
	}

	//充电提醒低电量
	IEnumerator TipCharging()
	{
		yield return 1;
		// Shows the word only if the level is still below tipLevel, and hides it after 5 s. A
		// further two minutes pass before hadTip clears and another warning can start.
		if(SystemInfo.batteryLevel < GameManager.tipLevel){
			batteryLowWord.SetActive(true);
		}
		yield return new WaitForSeconds(5f);
		batteryLowWord.SetActive(false);
		yield return new WaitForSeconds(2*60);
		hadTip = false;
		StopCoroutine("TipCharging");
	}

	IEnumerator ChargingFlash()
	{
		batteryRender.material.DOFloat(t,"_CutVal",0.95f);
		yield return new WaitForSeconds(0.95f);
		StopCoroutine("ChargingFlash");
	}

	IEnumerator BatteryUpdate()
	{
		yield return new WaitForSeconds(0.5f);
		tipChargeP.SetActive(true);
		while(true)
		{
			try //读取电池路径
			{
				// The using block disposes the reader even if ReadLine throws. Exceptions are
				// swallowed so the loop keeps polling.
				using (System.IO.StreamReader streamRead = new System.IO.StreamReader(batteryExistPath))
				{
					readLine = streamRead.ReadLine();
				}
			} 
			catch (Exception) 
			{} //异常处理
			yield return new WaitForSeconds (0.1f);

			// The check is Contains, so any '0' anywhere in the line selects the no-battery
			// branch.
			if(readLine.Contains ("0")) //如果包含0.表示没有检测到电池
		    {
				text.gameObject.SetActive(false);
				batteryCharging.SetActive(false);
				batteryBG.SetActive(false);
				batteryRender.gameObject.SetActive(false);
				batteryLowWord.SetActive(false);
				chargingPlugUI.SetActive(true);
			}
		    else   //如果包含1.检测到电池
			{
				chargingPlugUI.SetActive(false);
				text.gameObject.SetActive(true);
				batteryBG.SetActive(true);
				batteryRender.gameObject.SetActive(true);

				if(SystemInfo.batteryStatus == BatteryStatus.Charging)
				{
					batteryCharging.SetActive(true);
				}else{
					batteryCharging.SetActive(false);
				}
				// batteryLevel runs from 0 to 1, so 0.5 is shown as "50%".
				text.text = SystemInfo.batteryLevel*100f + "%";
				// The cut uses the raw 0 to 1 level, unlike PowerAll, which scales a count by 0.1.
				batteryRender.material.SetFloat("_CutVal",SystemInfo.batteryLevel); //电量图片裁剪比例
				//闪光的更换 
				if(SystemInfo.batteryLevel >= 0f && SystemInfo.batteryLevel < 0.25f && batteryRender.material.mainTexture != chargeTex[0])
				{
					batteryRender.material.mainTexture = chargeTex[0];
				}
				else if(SystemInfo.batteryLevel >= 0.25f && SystemInfo.batteryLevel < 0.8f && batteryRender.material.mainTexture != chargeTex[1])
				{
					batteryLowWord.SetActive(false);
					batteryRender.material.mainTexture = chargeTex[1];
					// Entering the middle band cancels a running warning.
					if(hadTip)
					{
						hadTip = false;
						batteryLowWord.SetActive(false);
						StopCoroutine("TipCharging");
					}
				}
				else if(SystemInfo.batteryLevel >= 0.8f && batteryRender.material.mainTexture != chargeTex[2])
				{
					batteryLowWord.SetActive(false);
					batteryRender.material.mainTexture = chargeTex[2];
				}


				switch(SystemInfo.batteryStatus)
				{
					case BatteryStatus.Unknown://未知状态 imposible
						break;
					case BatteryStatus.Charging://充电状态
						if(!batteryCharging.activeSelf)  //充电提醒 只有充电符号显示
						{
							batteryCharging.SetActive(true);
						}
						if(hadTip)
						{
							hadTip = false;
							StopCoroutine("TipCharging");
						}
						batteryLowWord.SetActive(false);
						break;
					case BatteryStatus.Discharging:
						// Starts a warning only when the level is below tipLevel and none is
						// already running.
						if(SystemInfo.batteryLevel < GameManager.tipLevel && !hadTip) //低电量判断充电提醒 有充电符号显示 有底部充电提示能量字符
						{
							hadTip = true;
							StartCoroutine("TipCharging");
						}
						if(batteryCharging.activeSelf)   //更改充电标志 根据当前状态
						{
							batteryCharging.SetActive(false);
						}
						break;
					case BatteryStatus.Full://供电状态/满电状态
						break;
					case BatteryStatus.NotCharging:
						break;
				}
			}
			// Together with the 0.1 s wait after reading, each pass takes about 1.1 s.
			yield return new WaitForSeconds(1f);
		}
	}
}
