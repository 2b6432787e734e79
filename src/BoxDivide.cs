/*
 * Holds a pooled object still when it is enabled, restores its speed after a delay staggered by
 * cloneIndex, and when a round ends by a score or game over zeroes the speed and returns the
 * object to ObjectPool one second later.
 */
using UnityEngine;
using System.Collections;

public class BoxDivide : MonoBehaviour {

    public float delayTime = 0.2f;
    public BoxMove boxMovecs;
    public bool toLeft;
    public bool toRight;
    public bool toUp;
    public bool toDown;
    public int cloneIndex;
    float xSpeed = 10.5f, ySpeed = 6.2f;
    private float xSpeedBackUp, ySpeedBackUp;
    GameState gameStateTmp;
    
    void Awake()
    {
        // Keeps the configured speeds, because OnEnable zeroes the live ones each time the object
        // comes from the pool.
        xSpeedBackUp = xSpeed;
        ySpeedBackUp = ySpeed;
    }

    void OnEnable()
    {
        xSpeed = 0;
        ySpeed = 0;
        StartCoroutine("DelayToStart");
    }

    IEnumerator DelayToStart()
    {
        // Each clone waits one step longer than the one before it: with delayTime 0.2, cloneIndex
        // 2 waits 0.6 seconds.
        yield return new WaitForSeconds((cloneIndex+1) * delayTime);
        xSpeed = xSpeedBackUp;
        ySpeed = ySpeedBackUp;
    }
    IEnumerator DelayRecyle()
    {
        yield return new WaitForSeconds(1);
        ObjectPool.PushObjectToPool(gameObject);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
    
    void Update()
    {
        // Caching the state makes the end-of-round reaction run once per change instead of
        // starting a recycle coroutine every frame.
        if (gameStateTmp != GameManager.gameState)
        {
            gameStateTmp = GameManager.gameState;
            if (GameManager.gameState == GameState.leftGetScore || GameManager.gameState == GameState.rightGetScore || GameManager.gameState == GameState.over)
            {
                xSpeed = 0;
                ySpeed = 0;
                StartCoroutine("DelayRecyle");
            }
        }
    }
}
