/*
 * Drives one paddle, either from player input or as an AI, and decides where the box goes after it
 * is struck. TriggerFun runs on a box hit and writes direction flags and speeds into the shared
 * BoxMove from the vertical gap between box and paddle; for an AI it also schedules the next chase
 * and lowers the AI's speed. Update watches GameManager.gameState: on a serve it resets speeds,
 * starts AIServeBall for the serving AI and DoShake for the waiting one, and after a point it
 * moves the paddle out of the box's way. Between hits an AI follows the box with MoveTowards once
 * the box comes within checkDis.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 玩家和AI通用的代码
/// </summary>
public class PlayerBlock:MonoBehaviour
{
	public SceneAll0 sceneAllcs;
	public bool isAi = false;
	public int playerIndex = 0;//玩家与ai通用 左右侧角标
	public float moveSpeed = 5.5f;//ai移动速度
	public float checkDis = 3.5f;//检查其他块是否已经有在动了,要不要对齐
	int playerCount = 4;
	public float blockMoveMaxXY = 2.45f;
	public bool toLeft = false;
	public bool toRight = false;
	public float playerMoveSpeed = 10f;	//玩家移动速度需要调大一点
	float playerMoveSpeedL = 1f,playerMoveSpeedR = 1f;	//上下移动加速
	float btwTime = 0.8f;//上下的时候中间会停
	public Transform box;//飞来的box位置
	public int boxMoveTo = 0;	//0--下 1--上
	public int otherPlayerIndex = 0;
	float offSet = 0.5f;
	float pauseTimeF = 0.1f;//暂停的时间
	float pauseTime = 0.5f;
	[HideInInspector] public bool canMove = false;
	public float canMoveDelayTime = 2.5f;
	public BoxMove boxMovecs;
	bool canCheat = false;//作弊
	float moveOffSet = 0f;	//上下偏移量
	public bool shaking = false;
	float moveSpeedBackUp;
	Vector3 posBefore;//初始位置
	/// <summary>
	/// / 道具
	/// </summary>
	public Texture2D[] blockTex;
	public MeshRenderer myRender;
	public bool hadProtect = false;//保护
	public float playerMoveSpeedBackUp;
	float aiMoveToBlockOffSet = 0f;
	public GameObject tipWord;
	void Awake() {
		if (GameManager.trueMachine == 1) {
			// On this machine setting the base speed becomes 10 × 11.5 = 115 before it is backed
			// up, so every later reset restores the scaled value.
			playerMoveSpeed = playerMoveSpeed * 11.5f;

		}
		// Captured once and restored on every enable, so each round starts from the scene
		// position.
		posBefore = transform.position;
		playerMoveSpeedBackUp = playerMoveSpeed;
	}
	void OnEnable() {
		tipWord.SetActive(true);
		transform.position = posBefore;//重置位置
		// With aiLevel 5, checkDis is 6.5 and moveSpeed is 12.5, so higher levels react earlier
		// and move faster.
		checkDis = GameManager.aiLevel * 0.4f + 4.5f;
		moveSpeed = 10f + 0.5f * GameManager.aiLevel;
		moveSpeedBackUp = moveSpeed;
		playerMoveSpeed = playerMoveSpeedBackUp;
		canCheat = true;
		playerCount = boxMovecs.playerCount;
		StopCoroutine("DoShake");
		transform.DOKill();
		shaking = false;
		playerMoveSpeedL = 1f;
		playerMoveSpeedR = 1f;
	}
	//道具的纹理变化
	public void ChangeBlockTex(int _picIndex = 0) {
		if (sceneAllcs.whichGame == 1) {
			if (blockTex.Length > 0) {
				myRender.material.mainTexture = blockTex[_picIndex];
			}
		}
	}
	public void SetAIShake() {
		if (!shaking) {
			StartCoroutine("DoShake");
			shaking = true;
		}
	}
	public void SetAIStopShake() {
		if (shaking) {
			StopCoroutine("DoShake");
			shaking = false;
			transform.DOKill();
		}
	}

	void OnDisable() {
		canMove = false;
		if (shaking) {
			StopAllCoroutines();
			transform.DOKill();
			shaking = false;
		}
		// Needs blockTex to hold at least one entry when whichGame is 1.
		if (sceneAllcs.whichGame == 1) {
			myRender.material.mainTexture = blockTex[0];
		}
	}
	/// <summary>
	/// Idle motion for an AI that waits for the box. Each pass jumps the paddle to the opposite
	/// half, then either wiggles around the new height or steps 0.8 toward the centre. Example:
	/// from y = 2 the target is -1.2 minus a roll in [-0.5, 1.8], so the paddle lands between -3.0
	/// and -0.7 over btwTime. The loop has no exit; SetAIStopShake, OnDisable or Update stop it,
	/// and DOKill cancels its tween.
	/// </summary>
	IEnumerator DoShake() {
		transform.DOKill();
		yield return 1;
		while (true) {
			yield return 1;
			if (playerIndex == 0 || playerIndex == 1) {
				yield return 1;
				yield return 1;
				var _y = transform.position.y;
				float targetY = 0;
				if (_y > 0) {
					targetY = -1.2f - UnityEngine.Random.Range(-0.5f,1.8f);
				}
				else {
					targetY = 1.2f + UnityEngine.Random.Range(-0.5f,1.8f);
				}
				if (targetY > 3.8f) {
					targetY = 3.8f;
				}
				else if (targetY < -3.8f) {
					targetY = -3.8f;
				}
				transform.DOMoveY(targetY,btwTime).SetEase(Ease.Linear);
				yield return new WaitForSeconds(btwTime);
				_y = transform.position.y;
				float shakeOffset = 0;
				if (UnityEngine.Random.value > 0.5f) {
					shakeOffset = UnityEngine.Random.Range(0.3f,0.6f);
				}
				else {
					shakeOffset = UnityEngine.Random.Range(-0.3f,-0.6f);
				}
				var timer = 0.15f;
				if (UnityEngine.Random.value > 0.5f) {
					transform.DOMoveY(_y + shakeOffset,timer).SetEase(Ease.Linear);
					yield return new WaitForSeconds(timer);
					transform.DOMoveY(_y,0.2f).SetEase(Ease.Linear);
					yield return new WaitForSeconds(timer);
					transform.DOMoveY(_y - shakeOffset,timer).SetEase(Ease.Linear);
					yield return new WaitForSeconds(timer);
					transform.DOMoveY(_y,0.2f).SetEase(Ease.Linear);
					yield return new WaitForSeconds(timer);
				}
				else {
					if (transform.position.y > 0) {
						transform.DOMoveY(_y - 0.8f,0.2f).SetEase(Ease.Linear);
						yield return new WaitForSeconds(0.2f);
					}
					else {
						transform.DOMoveY(_y + 0.8f,0.2f).SetEase(Ease.Linear);
						yield return new WaitForSeconds(0.2f);
					}
				}
			}
			yield return 1;
		}
	}
	/// <summary>
	/// The paddle first moves to the mirror of the opponent's height, pulled 0.3 to 1 toward the
	/// centre, then swings 2 or 3 times toward a point 2.01 to 4.05 away before it sends AutoServe.
	/// followSpeedMulti is lowered for the wind-up and restored from followSpeedMultiBackUp right
	/// before the serve; for example offY = 3 gives 0.54 and 0.36 s per swing.
	/// </summary>
	IEnumerator AIServeBall() {
		boxMovecs.toLeft = false;
		SetAIStopShake();
		transform.DOKill();
		var posY = sceneAllcs.playerBlockcs[otherPlayerIndex].transform.position.y;
		posY = -posY;
		if (posY > 0) {
			posY -= UnityEngine.Random.Range(0.3f,1f);
		}
		else {
			posY += UnityEngine.Random.Range(0.3f,1f);
		}
		transform.DOMoveY(posY,0.5f).SetEase(Ease.OutCirc);
		yield return new WaitForSeconds(0.51f);
		float swingY = 0;
		var posYBefore = transform.position.y;
		int times = UnityEngine.Random.Range(2,4);
		var offY = UnityEngine.Random.Range(2.01f,4.05f);
		if (posYBefore > 0) {
			swingY = posYBefore - offY;
		}
		else {
			swingY = posYBefore + offY;
		}
		if (swingY > 3.8f) {
			swingY = 3.8f;
		}
		else if (swingY < -3.8f) {
			swingY = -3.8f;
		}
		print("offY" + offY);
		yield return new WaitForSeconds(0.1f);
		boxMovecs.followSpeedMulti = offY * 0.18f;//飞来速度比较生硬,衰减的速度
		var timer = offY * 0.12f;
		for (int i = 0;i < times;i++) {
			transform.DOMoveY(swingY,timer).SetEase(Ease.Linear);
			yield return new WaitForSeconds(timer);
			if (i == times - 1) {
				// Half the time the paddle swings back to its start first, which adds one more
				// timer of delay before the serve.
				if (UnityEngine.Random.value > 0.5f) {
					transform.DOMoveY(posYBefore,timer).SetEase(Ease.Linear);
					yield return new WaitForSeconds(timer);
					MessageManager.instance.SendMessage("AutoServe");
					boxMovecs.followSpeedMulti = boxMovecs.followSpeedMultiBackUp;
					StopCoroutine("AIServeBall");
				}
				else {
					MessageManager.instance.SendMessage("AutoServe");
					boxMovecs.followSpeedMulti = boxMovecs.followSpeedMultiBackUp;
					StopCoroutine("AIServeBall");
				}
			}
		}


	}
	public void TriggerFun() {
		DRAVALIX_SoundManage.PlaySoundInstance("Sound_PaddleRebound" + sceneAllcs.whichGame + playerIndex,0,GameManager.soundValueF);
		canMove = false;
		if (isAi) {	//如果是ai的话就要开始move
			canCheat = true;
			StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => {
				canMove = true;

				// spread shrinks as aiLevel rises; aiLevel 5 gives 0.54. When not behind, the aim
				// error lies within ±spread; when behind, its size is between spread and 1 with a
				// random sign, so the AI aims further off the box.
				float spread = 0.09f * (11 - GameManager.aiLevel);
				if (GameManager.scoreCount[playerIndex] >= GameManager.scoreCount[otherPlayerIndex]) {
					aiMoveToBlockOffSet = UnityEngine.Random.Range(-spread,spread);
				}
				else {//变菜一点
					aiMoveToBlockOffSet = UnityEngine.Random.Range(-1 * 1f,-1 * spread);
					if (UnityEngine.Random.value > 0.5f) {
						aiMoveToBlockOffSet = -aiMoveToBlockOffSet;
					}
				}
			},canMoveDelayTime));
			// Each hit slows the AI, more so when it leads. Leading 3 to 1 at aiLevel 5 takes (2 +
			// 0.72) × 0.2 × 6 ≈ 3.26 off, while trailing takes 0.45. The floor of 5 is also the
			// switch into the slower chase branch in Update.
			if (GameManager.scoreCount[playerIndex] >= GameManager.scoreCount[otherPlayerIndex]) {
				moveSpeed -= ((GameManager.scoreCount[playerIndex] - GameManager.scoreCount[otherPlayerIndex] + 0.12f * (11 - GameManager.aiLevel)) * 0.2f) * (11 - GameManager.aiLevel);
				if (moveSpeed < 5) {
					moveSpeed = 5;
				}
			}
			else {
				moveSpeed -= 0.075f * (11 - GameManager.aiLevel);
				if (moveSpeed < 5) {
					moveSpeed = 5;
				}
			}
		}
		toRight = false;
		toLeft = false;
		if (GameManager.gameState == GameState.playing) {	//点光源
			CloneHitBoxEff();
		}
		var hitOffset = boxMovecs.transform.position.y - transform.position.y;
		// After more than three exchanges, a box and a paddle both on y = 0 would keep trading a
		// flat shot, so a random ±0.04 is added to break the line.
		if (boxMovecs.moveTimes > 3 && hitOffset < 0.002) {
			if (Mathf.Abs(boxMovecs.transform.position.y) < 0.002f) {
				if (Mathf.Abs(transform.position.y) < 0.002f) {
					hitOffset = UnityEngine.Random.Range(-0.04f,0.04f);
				}
			}
		}
		float maxDis = 0.001f;
		// The box is sent away from the half it is in. boxMoveTo gets 2 or 0 here and is replaced
		// by 1 or 3 for an angled shot.
		if (box.position.x < 0) {
			boxMoveTo = 2;
			boxMovecs.toLeft = false;
			boxMovecs.toRight = true;
		}
		else {
			boxMoveTo = 0;
			boxMovecs.toLeft = true;
			boxMovecs.toRight = false;
		}
		// Gaps within 0.001 send the box flat; a negative gap sends it down and a positive gap
		// sends it up.
		if (Mathf.Abs(hitOffset) <= maxDis) {
			boxMovecs.toDown = false;
			boxMovecs.toUp = false;
		}
		else if (hitOffset < -maxDis) {
			boxMoveTo = 3;
			boxMovecs.toDown = true;
			boxMovecs.toUp = false;
		}
		else if (hitOffset > maxDis) {
			boxMoveTo = 1;
			boxMovecs.toDown = false;
			boxMovecs.toUp = true;
		}
		boxMovecs.boxToWhere = boxMoveTo;
		boxMovecs.xSpeed = boxMovecs.xFullSpeed;//根据角度算速度
		boxMovecs.ySpeed = boxMovecs.yFullSpeed;//根据角度算速度
		// A hit further from the centre gives more vertical speed: a 0.8 gap gives 0.92 ×
		// yFullSpeed.
		if (Mathf.Abs(hitOffset) > maxDis) {
			boxMovecs.ySpeed = boxMovecs.yFullSpeed * Mathf.Abs(hitOffset) * 1.15f;
		}
		// Long rallies speed up: at moveTimes 8, x gains 0.75 and y gains about 0.46.
		if (boxMovecs.moveTimes > 6) {
			boxMovecs.xSpeed += (boxMovecs.moveTimes - 5) * 0.25f;
			boxMovecs.ySpeed += (boxMovecs.moveTimes - 5) * 0.153f;
		}
		// An angled shot gives up 15 % of its ySpeed in horizontal speed, so steep hits cross the
		// court more slowly.
		if (Mathf.Abs(hitOffset) > maxDis) {
			boxMovecs.xSpeed = boxMovecs.xSpeed - boxMovecs.ySpeed * 0.15f;//然后修改为速度差多一点不然会没有这个效果
		}
	}
	void OnTriggerEnter(Collider _other) {
		if (_other.tag.Contains("Box")) {
			// Once a point or the game is decided, a box that passes through no longer bounces.
			if (GameManager.gameState == GameState.over
				|| GameManager.gameState == GameState.leftGetScore
				|| GameManager.gameState == GameState.rightGetScore
				) {
				return;
			}
			TriggerFun();
		}
	}
	IEnumerator DelayCanMove() {
		yield return new WaitForSeconds(pauseTimeF);
		sceneAllcs.bloodAllcs[playerIndex].effs[2].SetActive(false);
		sceneAllcs.bloodAllcs[playerIndex].effs[3].SetActive(false);
		playerMoveSpeed = playerMoveSpeedBackUp;
		moveSpeed = moveSpeedBackUp;
	}
	void ChangeBoxMove() {
		if (playerIndex == 0) {
			boxMoveTo = UnityEngine.Random.Range(1,4);
		}
		else if (playerIndex == 1) {
			var roll = UnityEngine.Random.Range(0,10);//块的移动角度
			if (roll < 3) {
				boxMoveTo = 0;
			}
			else if (roll < 6) {
				boxMoveTo = 2;
			}
			else {
				boxMoveTo = 3;
			}
		}
	}
	void CloneHitBoxEff() {
		var hitEff = ObjectPool.PullObjectFromPool("BlockHitBox");
		// Placed at z − 1 relative to the paddle.
		hitEff.transform.position = transform.position + new Vector3(0,0,-1);
		hitEff.SetActive(true);
	}
	///玩家操作
	void PlayerControlMove() {
		// Input counts in play and during either serve. Each of GameManager's per-player turn
		// speeds moves the paddle 5 units per second per unit of speed. Because the ±3.8 bound is
		// checked before the move, one frame can step slightly past it.
		if (GameManager.gameState == GameState.playing
			|| GameManager.gameState == GameState.leftServe
			|| GameManager.gameState == GameState.rightServe
			) {
			if (GameManager.playerTurnLeftSpeed[playerIndex] > 0.0f) {
                if (transform.position.y < 3.8f)
                {
                    transform.Translate(Vector3.up * Time.deltaTime * 5f * GameManager.playerTurnLeftSpeed[playerIndex]);
                }
			}
			if (GameManager.playerTurnRightSpeed[playerIndex] > 0.0f) {
                if (transform.position.y > -3.8f)
                {
                    transform.Translate(Vector3.down * Time.deltaTime * 5f * GameManager.playerTurnRightSpeed[playerIndex]);
                }
			}

		}
	}
	/// <summary>
	/// Only the paddle on the box's side moves, and only if it is within 1.5 of the box in y; it is
	/// pushed until the gap is 1.5. Example: paddle at 0.5 and box at 1.0 moves the paddle to -0.5
	/// over 0.15 s.
	/// </summary>
	void MoveAway() {
		var boxPos = boxMovecs.transform.position;
		if (boxPos.x < 0 && playerIndex == 0) {
			if (Mathf.Abs(transform.position.y - boxPos.y) < 1.5f) {
				if (transform.position.y < boxPos.y) {
					transform.DOMoveY(transform.position.y - (1.5f - (boxPos.y - transform.position.y)),0.15f).SetEase(Ease.OutCubic);
				}
				else {
					transform.DOMoveY(transform.position.y + (1.5f - (transform.position.y - boxPos.y)),0.15f).SetEase(Ease.OutCubic);
				}
			}
		}
		else if (boxPos.x > 0 && playerIndex == 1) {
			if (Mathf.Abs(transform.position.y - boxPos.y) < 1.5f) {
				if (transform.position.y < boxPos.y) {
					transform.DOMoveY(transform.position.y - (1.5f - (boxPos.y - transform.position.y)),0.15f).SetEase(Ease.OutCubic);
				}
				else {
					transform.DOMoveY(transform.position.y + (1.5f - (transform.position.y - boxPos.y)),0.15f).SetEase(Ease.OutCubic);

				}
			}
		}
	}
	int leftDownTimes;
	int rightDownTimes;
	int leftUpTimes;
	int rightUpTimes;
	bool lefting;
	bool righting;
	GameState stateTmp;
	void Update() {
		if (GameManager.gameState == GameState.over) {
			canMove = false;
			if (isAi && shaking) {
				transform.DOKill();
				StopCoroutine("DoShake");
				shaking = false;
			}
		}
		if (!isAi) {
			tipWord.SetActive(false);
			PlayerControlMove();
			if (shaking) {
				SetAIStopShake();
				shaking = false;
			}
		}
		// stateTmp makes these branches run once per state change.
		if (stateTmp != GameManager.gameState) {
			stateTmp = GameManager.gameState;
			if (GameManager.gameState == GameState.leftServe || GameManager.gameState == GameState.rightServe) {
				playerMoveSpeed = playerMoveSpeedBackUp;
				moveSpeed = moveSpeedBackUp;
				canCheat = true;
				if (playerIndex == 0 && GameManager.gameState == GameState.leftServe && isAi) {
					StartCoroutine("AIServeBall");
				}
				else if (playerIndex == 1 && GameManager.gameState == GameState.rightServe && isAi) {
					StartCoroutine("AIServeBall");
				}
				if (playerIndex == 1 && GameManager.gameState == GameState.leftServe && isAi) {
					sceneAllcs.playerBlockcs[1].SetAIShake();
				}
				else if (playerIndex == 0 && GameManager.gameState == GameState.rightServe && isAi) {
					sceneAllcs.playerBlockcs[0].SetAIShake();
				}
			}
			else if (GameManager.gameState == GameState.playing) {
			}
			else if (GameManager.gameState == GameState.leftGetScore || GameManager.gameState == GameState.rightGetScore) {
				MoveAway();
				// Zeroing playerMoveSpeed holds the paddle still until the next serve restores the
				// backup.
				playerMoveSpeed = 0f;
			}
			else if (GameManager.gameState == GameState.over) {
				MoveAway();
				playerMoveSpeed = 0f;
				tipWord.SetActive(false);
			}
		}
		// toLeft or toRight mark that the box is coming. The target is the box height plus the aim
		// error, clamped to ±blockMoveMaxXY.
		if (canMove && isAi) {//改变  让ai又可以抖   和左移右移
			if (playerIndex == 0 || playerIndex == 1) {
				if (toLeft || toRight) {
					var boxYPos = box.position.y + aiMoveToBlockOffSet;
					if (boxYPos > blockMoveMaxXY) {
						boxYPos = blockMoveMaxXY;
					}
					else if (boxYPos < -blockMoveMaxXY) {
						boxYPos = -blockMoveMaxXY;
					}
					if (GameManager.gameState == GameState.playing) {
						// Above the floor of 5 the AI chases at moveSpeed; at the floor it moves
						// only once the box is within 3 units in x.
						if (moveSpeed > 5f) {
							transform.position = Vector3.MoveTowards(transform.position,new Vector3(transform.position.x,boxYPos,transform.position.z),moveSpeed * Time.deltaTime);
						}
						else {//如果是菜声的话加作弊码
							float tmpDis = Mathf.Abs(box.position.x - transform.position.x);
							if (tmpDis < 3) {
								float tmpPos = 0f;
								float tmpYPos = 0f;
								// tmpYPos is local and stays 0 except on the frame that uses up
								// canCheat, so the 1.8-offset approach can apply only on that
								// frame; every other frame chases at 6 units per second.
								if (canCheat) {
									canCheat = false;
									tmpYPos = Mathf.Abs(box.position.y - transform.position.y);
								}
								if (tmpYPos > 2.8f) {
									if (box.position.y > transform.position.y) {
										tmpPos = box.position.y - 1.8f;
									}
									else {
										tmpPos = box.position.y + 1.8f;
									}
									transform.position = Vector3.MoveTowards(transform.position,new Vector3(transform.position.x,tmpPos,transform.position.z),tmpYPos * 2f * Time.deltaTime);
								}
								else {
									transform.position = Vector3.MoveTowards(transform.position,new Vector3(transform.position.x,boxYPos,transform.position.z),6f * Time.deltaTime);
								}
							}
						}
					}
				}
			}
			if (playerIndex == 0 || playerIndex == 1) {
				// Within checkDis of the box the shake stops. If the box is heading toward this
				// paddle's side, the flag for the box's direction relative to the paddle is set.
				if (Mathf.Abs(transform.position.x - box.position.x) < checkDis) {
					//抖动
					if (shaking) {
						transform.DOKill();
						StopCoroutine("DoShake");
						shaking = false;//重置
					}
					if (transform.position.y < box.position.y) {
						if (playerIndex == 0 && boxMovecs.toLeft) {
							toLeft = true;
						}
						else if (playerIndex == 1 && boxMovecs.toRight) {
							toRight = true;

						}
					}
					else {
						if (playerIndex == 0 && boxMovecs.toLeft) {
							toRight = true;
						}
						else if (playerIndex == 1 && boxMovecs.toRight) {
							toLeft = true;
						}
					}
				}
				// While the box is in the right half moving left or in the left half moving right,
				// both tracking flags are cleared and the idle shake starts.
				if ((boxMovecs.transform.position.x > 0 && boxMovecs.toLeft) || (boxMovecs.transform.position.x < 0 && boxMovecs.toRight)) {
					toLeft = false;
					toRight = false;
					if (!shaking && isAi && GameManager.gameState != GameState.over) {
						StartCoroutine("DoShake");
						shaking = true;
					}
				}


			}
		}
	}
}
