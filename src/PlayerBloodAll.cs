/*
 * Keeps one side's blood value in step with its display and its pickups. OnEnable pulls two Items
 * from the pool and gives them this side and slots 0 and 1, one for the upper half and one for the
 * lower. Update polls MessageManager for this side's AddBlood and Protect messages, and passes the
 * blood value to the _CutVal shader float whenever it changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerBloodAll:MonoBehaviour
{
	public SceneAll0 sceneAllcs;
	public int pcIndex;	//0左边 1右边
	public MeshRenderer bloodUI;
	float bloodTmp;
	public PlayerBlock playerBlockcs;
	public int pauseTime = 0;//效果暂停多长时间
	public bool hadPause = false;
	GameState stateTmp;
	public GameObject[] effs;
	public Texture2D[] bloodTex;	//0绿色 1黄色 2红色
	int addBloodValue, reduceBloodValue;
	float pauseTimeF = 0.1f;//效果暂停的时间
	void OnEnable() {
		// -1 makes Update pass the shader value on the first frame.
		bloodTmp = -1;
		for (int i = 0;i < 2;i++) {
			GameObject obj = ObjectPool.PullObjectFromPool("Item");
			Item itemcs = obj.transform.GetComponent<Item>();
			itemcs.pcIndex = pcIndex;
			itemcs.leftRight = i;
			obj.SetActive(true);
		}
		bloodUI.material.mainTexture = bloodTex[0];//刚开始的时候全是绿色
	}
	void OnDisable() {
		hadPause = false;
		for (int i = 0;i < effs.Length;i++) {
			effs[i].SetActive(false);
		}
		bloodTmp = -1;
		StopAllCoroutines();
	}
	public void AddBlood(int _addValue) {
		sceneAllcs.playerBlood[pcIndex] += _addValue;
		if (sceneAllcs.playerBlood[pcIndex] > 100) {
			sceneAllcs.playerBlood[pcIndex] = 100f;
		}
		ChangeTex();
	}
	public void ReduceBlood(int _reduceValue) {
		// A protect cancels one whole reduction and is used up by it.
		if (playerBlockcs.hadProtect) {
			playerBlockcs.hadProtect = false;
			return;
		}
		sceneAllcs.playerBlood[pcIndex] -= _reduceValue;
		if (sceneAllcs.playerBlood[pcIndex] < 0) {
			sceneAllcs.playerBlood[pcIndex] = 0;
		}
		ChangeTex();
		sceneAllcs.boxMovecs.Game2IfOver();
	}
	void ChangeTex() {
		// Above 80 shows green, above 20 yellow, otherwise red; 50 shows yellow.
		if (sceneAllcs.playerBlood[pcIndex] > 80) {
			bloodUI.material.mainTexture = bloodTex[0];
		}
		else if (sceneAllcs.playerBlood[pcIndex] > 20) {
			bloodUI.material.mainTexture = bloodTex[1];
		}
		else {
			bloodUI.material.mainTexture = bloodTex[2];
		}
	}
	IEnumerator DelayCanMove() {
		yield return new WaitForSeconds(pauseTimeF);
		hadPause = false;
	}
	// Update is called once per frame
	void Update() {
		if (MessageManager.instance.WaitMessage("AddBlood"+pcIndex,out addBloodValue)) {
			effs[0].SetActive(true);
			// Scaled by 0.1, so the 100 an Item sends adds 10, capped at 100.
			AddBlood((int)(addBloodValue * 0.1f));
		}
		if (MessageManager.instance.WaitMessage("Protect" + pcIndex)) {
			effs[1].SetActive(true);
			playerBlockcs.hadProtect = true;
		}
		if (stateTmp != GameManager.gameState) {
			stateTmp = GameManager.gameState;
			if (pcIndex == 0) {
				if (hadPause && GameManager.gameState == GameState.leftServe) {
					hadPause = false;
				}
			}
			else {
				if (hadPause && GameManager.gameState == GameState.rightServe) {
					hadPause = false;
				}
			}
		}
		if (bloodTmp != sceneAllcs.playerBlood[pcIndex]) {	//血量改变时增加特效
			bloodTmp = sceneAllcs.playerBlood[pcIndex];
			// _CutVal runs from 0 to 1: 75 blood gives 0.75.
			bloodUI.material.SetFloat("_CutVal",bloodTmp * 0.01f);
		}
	}
}
