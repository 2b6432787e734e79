/*
 * Drives the ball of a two-paddle game. Update first polls item messages for game 2. During a
 * serve it glides the ball to the server's paddle height, and during play it moves the ball on x
 * and y according to direction flags set elsewhere. Passing ±missValue on x ends the rally unless
 * full speed or reverse is on: game 1 and the other games add a point and may end the match, while
 * game 2 takes health instead. Reaching y ±4.4 reverses the vertical direction with an effect, and
 * paddle triggers feed game 1's power meter.
 */
using UnityEngine;

public class BoxMove : MonoBehaviour
{
    #region package game
    public SceneAll0 sceneAllcs;
    #endregion

    #region others
    public bool toLeft;
    public bool toRight;
    public bool toUp;
    public bool toDown;
    public bool isFullSpeed;
    public bool isReverse;
    public int boxToWhere;
    public float xSpeed = 3, ySpeed = 1.5f;
    public int playerCount = 2;
    public float missValue = 7.8f;
    public BoxCollider myCollider;
    public int moveTimes;
    #endregion

    #region speed up
    public float xFullSpeed = 7.6f, yFullSpeed = 6.9f;
    public float followSpeedMulti = 1.1f, followSpeedMultiBackUp = 1.1f;
    #endregion

    #region box change tex
    public MeshRenderer myRender;
    public Texture2D[] boxTex;
    #endregion

    #region game 2
    public bool isSpeedUp, isPowerBall, isFrozen, isPalsy;
    public GameObject[] trails;
    private int speedUpMulti = 2;
    #endregion

    void Awake()
    {

    }

    void OnEnable()
    {
        // Clearing these flags re-arms the miss check, since a miss only scores while both are
        // false.
        isFullSpeed = false;
        isReverse = false;
        // Each reuse starts at full speed from the center of the field.
        xSpeed = xFullSpeed;
        ySpeed = yFullSpeed;
        transform.position = Vector3.zero;
    }
    void OnDisable()
    {
        // Stopping and dropping every direction flag leaves a re-enabled ball still until some
        // direction is set again.
        xSpeed = 0;
        ySpeed = 0;
        toLeft = false;
        toRight = false;
        toUp = false;
        toDown = false;

        if (sceneAllcs.whichGame == 2)
            ResetTrail(true);
        StopAllCoroutines();
    }

    public void ChangeBoxTex()
    {
        if (sceneAllcs.whichGame == 1)
        {
            // An empty texture list leaves the material as it is. Random.Range on ints excludes
            // the upper bound, so the index stays inside the array. Reading material gives this
            // renderer its own copy, so other boxes keep their texture.
            if (boxTex.Length > 0 )
            {
                int iRandomIndex = UnityEngine.Random.Range(0, boxTex.Length);
                myRender.material.mainTexture = boxTex[iRandomIndex];
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Contains("PlayerBlock"))
        {
            moveTimes++;
            int iPlayerIndex = 0;
            // The side comes from x: right of center counts as player 1, and center or left as
            // player 0.
            if (transform.position.x > 0)
                iPlayerIndex = 1;
            else
                iPlayerIndex = 0;
            // Power is only awarded while the rally is live, not after a score or at game over.
            if (sceneAllcs.whichGame == 1 && GameManager.gameState != GameState.over
                && GameManager.gameState != GameState.leftGetScore && GameManager.gameState != GameState.rightGetScore)
                sceneAllcs.gameAllcs.uiAllcs.AddPowerCount(iPlayerIndex, 1);
        }  
    }

    #region game 2
    public void ResetTrail(bool _clearAll)
    {
        // Every trail is hidden and only trails[0], the default, is shown again. Game2SpeedUp
        // reads indices up to 4, so at least five entries are needed.
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].SetActive(false);
        }
        trails[0].SetActive(true);
        // Passing true also clears all four status flags.
        if (_clearAll)
        {
            isSpeedUp = false;
            isFrozen = false;
            isPalsy = false;
            isPowerBall = false;
        }
    }

    void CloneHitUpDownEff()
    {
        GameObject ClonedObj = ObjectPool.PullObjectFromPool("BoxHitUpDown2");

        // The effect sits on the wall nearest the ball, at y 5 or -5, turned 90 or 270 degrees
        // about x.
        if (transform.position.y > 0)
        {
            ClonedObj.transform.position = new Vector3(transform.position.x, 5, transform.position.z);
            ClonedObj.transform.eulerAngles = new Vector3(90,0,0);
        }
        else
        {
            ClonedObj.transform.position = new Vector3(transform.position.x, -5, transform.position.z);
            ClonedObj.transform.eulerAngles = new Vector3(270, 0, 0);
        }
        ClonedObj.SetActive(true);
        DRAVALIX_SoundManage.PlaySoundInstance("Sound_SideRebound", 0, GameManager.soundValueF, true);
    }

    void CloneGetScoreEff(int playerIndex)
    {
        // The index picks the scorer's effect: 0 gives GetScoreEff0 and 1 gives GetScoreEff1.
        GameObject ClonedObj = ObjectPool.PullObjectFromPool("GetScoreEff"+playerIndex);
        ClonedObj.SetActive(true);
    }

    void Game2SpeedUp()
    {
        if (sceneAllcs.whichGame == 2)
        {
            // Runs every frame from Update. The out value lands in speedUpMulti, which the
            // BoxSpeedUp message also writes.
            if (MessageManager.instance.WaitMessage("PowerBall", out speedUpMulti))
            {
                isPowerBall = true;
                // Each status swaps the default trails[0] for its own: 4 power ball, 3 palsy, 1
                // frozen, 2 speed up.
                trails[0].SetActive(false);
                trails[4].SetActive(true);
            }
            if (MessageManager.instance.WaitMessage("Bomb"))
            {
                GameObject ClonedObj = ObjectPool.PullObjectFromPool("BombEff");
                BombEff ClonedObjcs = ClonedObj.transform.GetComponent<BombEff>();
                // The pooled bomb needs the scene reference before SetActive, because its OnEnable
                // reads it at once.
                ClonedObjcs.sceneAllcs = sceneAllcs;
                ClonedObj.transform.position = transform.position;
                ClonedObj.SetActive(true);
            }
            if (MessageManager.instance.WaitMessage("PlayerPalsy"))
            {
                isPalsy = true;
                trails[0].SetActive(false);
                trails[3].SetActive(true);
            }
            if (MessageManager.instance.WaitMessage("PlayerFrozen"))
            {
                isFrozen = true;
                trails[0].SetActive(false);
                trails[1].SetActive(true);
            }
            if (MessageManager.instance.WaitMessage("BoxDivide"))
            {
            }
            if (MessageManager.instance.WaitMessage("BoxSpeedUp", out speedUpMulti))
            {
                // With a multiplier of 20, x gains a factor of 2 and y a factor of 1.5, so full
                // speeds of 7.6 and 6.9 become 15.2 and 10.35.
                xSpeed = xSpeed * speedUpMulti * 0.1f;
                ySpeed = ySpeed * speedUpMulti * 0.075f;
                isSpeedUp = true;
                trails[0].SetActive(false);
                trails[2].SetActive(true);
                // The delayed action puts back the flag and the default trail.
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => { isSpeedUp = false; trails[0].SetActive(true); trails[2].SetActive(false);}, 2));
            }
        }
    }

    public void Game2IfOver()
    {
        if (sceneAllcs.whichGame == 2)
        {
            // A player at zero health loses: the other player gets playTimeMax as score, the match
            // ends and the ball stops. If both are at zero in one call, both scores are set.
            if (sceneAllcs.playerBlood[0] <= 0)
            {
                GameManager.gameState = GameState.over;
                GameManager.scoreCount[1] = GameManager.playTimeMax;
                xSpeed = 0;
                ySpeed = 0;
            }
            if (sceneAllcs.playerBlood[1] <= 0)
            {
                GameManager.scoreCount[0] = GameManager.playTimeMax;
                GameManager.gameState = GameState.over;
                xSpeed = 0;
                ySpeed = 0;
            }
        }
    }
    #endregion

    void Update()
    {
        Game2SpeedUp();

        // The hit counter restarts whenever play is not running, so it only counts hits within one
        // rally.
        if (GameManager.gameState != GameState.playing)
            if (moveTimes != 0)
                moveTimes = 0;

        #region LeftServe RightServer
        if (GameManager.gameState == GameState.leftServe)
        {
            // The collider is off while serving, so touching the paddle raises no trigger. The
            // ball follows the paddle's y at 1.1 times the paddle's base speed, so it keeps up.
            myCollider.enabled = false;
            transform.position = Vector3.MoveTowards(transform.position,
                new Vector3(transform.position.x, sceneAllcs.playerBlockcs[0].transform.position.y, transform.position.z),
                Time.deltaTime * (sceneAllcs.playerBlockcs[0].playerMoveSpeedBackUp * followSpeedMulti)
               );
        }
        else if (GameManager.gameState == GameState.rightServe)
        {
            myCollider.enabled = false;
            transform.position = Vector3.MoveTowards(transform.position,
                new Vector3(transform.position.x, sceneAllcs.playerBlockcs[1].transform.position.y, transform.position.z),
                Time.deltaTime * (sceneAllcs.playerBlockcs[1].playerMoveSpeedBackUp * followSpeedMulti)
                );
        }
        #endregion /////////////////////////////////////////////

        #region To Left
        // Only one horizontal direction moves per frame, and toLeft wins if both are set.
        if (toLeft)
        {
            transform.Translate(Vector3.left * Time.deltaTime * xSpeed);

            // With missValue 7.8, an x of -7.9 is a miss by the left player unless full speed or
            // reverse is active.
            if (transform.position.x < -missValue && !isFullSpeed && !isReverse)
            {
                toLeft = false;
                toRight = false;
                toDown = false;
                toUp = false;
                // Clamping to the edge and clearing all flags parks the ball where it left the
                // field.
                transform.position = new Vector3(-missValue, transform.position.y, transform.position.z);
                DRAVALIX_SoundManage.PlaySoundInstance("Sound_GetScore", 0, GameManager.soundValueF, true);
                // if get score to right
                GameManager.scoreCount[1]++;

                if (sceneAllcs.whichGame != 2)
                {
                    CloneGetScoreEff(1);
                    // The point is counted first, so with a limit of 5 the fifth point fails this
                    // test and ends the match.
                    if (GameManager.scoreCount[1] < GameManager.playTimeMax)
                    {
                        GameManager.gameState = GameState.rightGetScore;
                        if (sceneAllcs.whichGame == 1)
                            sceneAllcs.gameAllcs.uiAllcs.ReducePowerCount(0, 2);
                        sceneAllcs.SetToNextTurn();
                    }
                    else
                        GameManager.gameState = GameState.over;
                }
                else
                {
                    // In game 2 a miss costs ten health instead, and the next turn starts only
                    // while that player still has health.
                    sceneAllcs.bloodAllcs[0].ReduceBlood(10);
                    if (sceneAllcs.playerBlood[0] > 0)
                    {
                        sceneAllcs.SetToNextTurn();
                        GameManager.gameState = GameState.leftGetScore;
                    }
                    ResetTrail(true);
                }
            }
        }
        #endregion ////////////////////////////////

        #region toRight
        else if (toRight)
        {
            // Negating xSpeed reverses Vector3.left, so this moves the ball right.
            transform.Translate(Vector3.left * Time.deltaTime * -xSpeed);
            // This mirrors the left edge: x past +missValue is a miss by the right player and
            // scores for player 0.
            if (transform.position.x > missValue && !isFullSpeed && !isReverse)
            {
                toLeft = false;
                toRight = false;
                toDown = false;
                toUp = false;
                transform.position = new Vector3(missValue, transform.position.y, transform.position.z);
                DRAVALIX_SoundManage.PlaySoundInstance("Sound_GetScore", 0, GameManager.soundValueF, true);                
                // if get score to left
                GameManager.scoreCount[0]++;

                if (sceneAllcs.whichGame != 2)
                {
                    CloneGetScoreEff(0);
                    if (GameManager.scoreCount[0] < GameManager.playTimeMax)
                    {
                        GameManager.gameState = GameState.leftGetScore;
                        if (sceneAllcs.whichGame == 1)
                            sceneAllcs.gameAllcs.uiAllcs.ReducePowerCount(1, 2);
                        sceneAllcs.SetToNextTurn();
                    }
                    else
                        GameManager.gameState = GameState.over;
                }
                else
                {
                    sceneAllcs.bloodAllcs[1].ReduceBlood(10);
                    if (sceneAllcs.playerBlood[1] > 0)
                    {
                        sceneAllcs.SetToNextTurn();
                        GameManager.gameState = GameState.leftGetScore;
                    }
                    ResetTrail(true);
                }
            }
        }
        #endregion ///////////////////////////////////////

        #region toUp
        if (toUp)
        {
            transform.Translate(Vector3.up * Time.deltaTime * ySpeed);
            // Wall bounces only happen with playerCount 2.
            if (playerCount == 2)
            {
                // Above 4.4 the ball turns downward and spawns the top wall effect.
                if(transform.position.y > 4.4f)
                {
                    toUp = false;
                    CloneHitUpDownEff();
                    toDown = true;
                }
            }
        }
        #endregion ////////////////////////////////

        #region toDown
        else if (toDown)
        {
            transform.Translate(Vector3.up * Time.deltaTime * -ySpeed);
            if (playerCount == 2)
            {
                // Below -4.4 the ball turns upward and spawns the bottom wall effect.
                if (transform.position.y < -4.4f)
                {
                    toDown = false;
                    toUp = true;
                    CloneHitUpDownEff();
                }

            }
        }
        #endregion ////////////////////////////////
    }

    
}
