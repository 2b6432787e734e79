/*
 * Runs one match of a two-player game through the shared GameManager.gameState. ReStart resets
 * scores, paddles and the box. A first start press in Update moves ready to waitJoin; WaitJoin
 * waits three seconds, ReturnWhoServe moves the box to the server, and DelayToServe sets leftServe
 * or rightServe. A serve button or an AutoServe message then sets playing. When the state is over
 * and a score equals playTimeMax, DelayGameReset shows the winner, resets, and hands control back
 * to the hall UI. SetToNextTurn starts later serves after a 2 s pause.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SceneAll0 : MonoBehaviour {
	public int whichGame;
	public HallUIAll hallUIAllcs;
	public GameAll0 gameAllcs;
	public PlayerBlock[] playerBlockcs = new PlayerBlock[2];
	public BoxMove boxMovecs;
	private BoxCollider boxCollider;
	public int whichServe;

	private bool canServe;

	private int whichWin = -1;
	public float[] playerBlood = new float[2];
	public PlayerBloodAll[] bloodAllcs = new PlayerBloodAll[2];
	

	void Awake()
	{
		// The box collider stays disabled between serves and is switched on only after a serve is
		// taken.
		boxCollider = boxMovecs.transform.GetComponent<BoxCollider>();
		// Copied in Awake, which runs before the OnEnable call to ReStart that reads it.
		whichGame = gameAllcs.whichGame;
	}

	void OnEnable()
	{
		ReStart();
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}

	public void ReStart()
	{
		whichWin = -1;
		boxCollider.enabled = false;
		boxMovecs.transform.DOMove(Vector3.zero,0.3f);
		GameManager.gameState = GameState.ready;
		// Indexes GameManager.scoreCount by paddle index, so scoreCount needs at least as many
		// entries as playerBlockcs.
		for(int i=0;i<playerBlockcs.Length;i++){
			GameManager.scoreCount[i] = 0;
			playerBlockcs[i].transform.DOMoveY(0,0.3f);
			// Every paddle starts as AI until its player presses start in Update.
			playerBlockcs[i].isAi = true;
		}
		for(int i=0;i<2;i++){
			gameAllcs.uiAllcs.winWord[i].SetActive(false);
		}
		boxMovecs.xSpeed = boxMovecs.xFullSpeed;
		boxMovecs.ySpeed = boxMovecs.yFullSpeed;
		GameManager.gameHadStart = false;

		// Only game 2 uses blood, which is refilled to 100 with its bars shown.
		if(whichGame == 2){
			for(int i=0;i<playerBlood.Length;i++){
				playerBlood[i] = 100f;
				bloodAllcs[i].gameObject.SetActive(true);
			}
		}
	}

	IEnumerator WaitJoin()
	{
		// Skips one frame before the 3 s countdown; the countdown gives the other player time to
		// press start and join.
		yield return 0;
		float t = 3f;
		while(t > 0f){
			t -= Time.deltaTime;
			yield return null;
		}
		ReturnWhoServe();
	}

	public void SetToNextTurn()
	{
		StartCoroutine("DelayToNextTurn");
	}

	IEnumerator DelayToNextTurn()
	{
		yield return new WaitForSeconds(2f);
		ReturnWhoServe();
	}

	IEnumerator AutoServe()
	{
		yield return new WaitForSeconds(0.1f);
		// For an AI server this only waits and sends nothing. For a human server it sends
		// AutoServe after 5 s in total, and Update treats that message like a serve press.
		if(playerBlockcs[whichServe].isAi){
			yield return new WaitForSeconds(1.6f);
		}else{
			yield return new WaitForSeconds(4.9f);
			MessageManager.instance.SendMessage("AutoServe",null);
		}
	}

	IEnumerator DelayGameReset()
	{
		yield return new WaitForSeconds(1f);
		// whichWin was set by Update just before this coroutine was started.
		gameAllcs.uiAllcs.winWord[whichWin].SetActive(true);
		CloneWinEff(whichWin);

		DRAVALIX_SoundManage.PlaySoundInstance("Voice_Win" + whichWin, 0, GameManager.soundValueF, true); 
		DRAVALIX_SoundManage.PlaySoundInstance("Sound_GameOver", 0, GameManager.soundValueF, true); 

		// Frees unused assets and runs a collection while the win display holds the screen.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return new WaitForSeconds(3f);
		DRAVALIX_SoundManage.PlaySoundInstance("Voice_GameOver", 0, GameManager.soundValueF, true); 
		yield return new WaitForSeconds(3f);
		ReStart();
		yield return new WaitForSeconds(0.35f);
		hallUIAllcs.gameObject.SetActive(true);
		yield return 1;
		gameAllcs.gameObject.SetActive(false);
		// Ends this chain and any other coroutine on this object once the hall is back.
		StopAllCoroutines();
	}

	void CloneWinEff(int playerIndex)
	{
		GameObject obj = ObjectPool.PullObjectFromPool("WinEff"+playerIndex);
		obj.SetActive(true);
	}

	public void ReturnWhoServe()
	{
		// At 0-0 the serve goes to player 0 if human, else player 1. After that the box's side
		// decides: for example, a box at x = -2 gives the serve to player 0.
		if(GameManager.scoreCount[0] == 0 && GameManager.scoreCount[1] == 0){
			if(!playerBlockcs[0].isAi){
				whichServe = 0;
			}else{
				whichServe = 1;
			}
		}else{
			if(boxMovecs.transform.position.x <= 0f){
				whichServe = 0;
			}else{
				whichServe = 1;
			}
		}
		if(whichServe == 0){
			// Moves the box over 0.3 s to x = -6.6, which is 0.4 inside -7, at the serving
			// paddle's height.
			boxMovecs.gameObject.transform.DOMove(new Vector3(-7f + 0.4f,playerBlockcs[0].gameObject.transform.position.y,0),0.3f);
		}else{
			boxMovecs.gameObject.transform.DOMove(new Vector3(7f - 0.4f,playerBlockcs[1].gameObject.transform.position.y,0),0.3f);
		}
		
		StartCoroutine("DelayToServe");
	}

	IEnumerator DelayToServe()
	{
		// Waits out the 0.3 s box tween, then starts the AutoServe timer two frames before serving
		// is allowed.
		yield return new WaitForSeconds(0.35f);
		StartCoroutine("AutoServe");
		yield return 1;
		yield return 1;
		if(whichServe == 0){
			GameManager.gameState = GameState.leftServe;
		}else{
			GameManager.gameState = GameState.rightServe;
		}
	}

	void Update () {
		// Outside the over state, a start press hands a paddle to its player and stops it moving.
		if(GameManager.gameState != GameState.over){
			if(GameManager.GetStartBtn0()){
				playerBlockcs[0].isAi = false;
				playerBlockcs[0].canMove = false;
			}
			if(GameManager.GetStartBtn1()){
				playerBlockcs[1].isAi = false;
				playerBlockcs[1].canMove = false;
			}
		}
		if(GameManager.gameState == GameState.leftServe){
			if(GameManager.GetStartBtn0() || MessageManager.instance.WaitMessage("AutoServe")){
				playerBlockcs[0].TriggerFun();
				// The collider comes back 0.1 s after the serve. Stopping AutoServe cancels the
				// pending auto message, and an AI opponent is allowed to move.
				StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate{
					boxCollider.enabled = true;
				},0.1f));
				GameManager.gameState = GameState.playing;
				StopCoroutine("AutoServe");
				if(playerBlockcs[1].isAi){
					playerBlockcs[1].canMove = true;
				}
			}
		}else if(GameManager.gameState == GameState.rightServe){
			if(GameManager.GetStartBtn1() || MessageManager.instance.WaitMessage("AutoServe")){
				playerBlockcs[1].TriggerFun();
				StartCoroutine(DelayToInvoke.DelayToInvokeDo(delegate{
					boxCollider.enabled = true;
				},0.1f));
				GameManager.gameState = GameState.playing;
				StopCoroutine("AutoServe");
				if(playerBlockcs[0].isAi){
					playerBlockcs[0].canMove = true;
				}
			}
		}
		
		if(GameManager.gameState == GameState.ready){
			// The start flags are cleared as they are read. If both are set in one frame, player 1
			// ends up as whichServe. The gameHadStart flag, cleared by ReStart, keeps WaitJoin to
			// one run per match.
			if(GameManager.whichToStartGame[0]){
				GameManager.whichToStartGame[0] = false;
				playerBlockcs[0].isAi = false;
				GameManager.gameState = GameState.waitJoin;
				whichServe = 0;
				if(!GameManager.gameHadStart){
					GameManager.gameHadStart = true;
					StartCoroutine("WaitJoin");
				}
			}
			if(GameManager.whichToStartGame[1]){
				GameManager.whichToStartGame[1] = false;
				playerBlockcs[1].isAi = false;
				GameManager.gameState = GameState.waitJoin;
				whichServe = 1;
				if(!GameManager.gameHadStart){
					GameManager.gameHadStart = true;
					StartCoroutine("WaitJoin");
				}
			}
		}
		if(GameManager.gameState == GameState.over){
			for(int i=0;i<GameManager.scoreCount.Length;i++){
				// Because of the whichWin == -1 check, DelayGameReset starts once even though this
				// runs every frame while over, and the lowest index at playTimeMax wins.
				if(GameManager.scoreCount[i] == GameManager.playTimeMax && whichWin == -1)
				{
					whichWin = i;
					StartCoroutine("DelayGameReset");
				}
			}
		}
	}
}
