/*
 * While play is running, turns the particle system's start rotation to follow the ball's current
 * velocity as read from BoxMove.
 */
using UnityEngine;

public class FireTrailArrow : MonoBehaviour {
    public ParticleSystem myPS;
    public BoxMove boxMovecs;
    GameState gameStateTmp;
    void Start () {
	    
	}
	void Update () {
        if (gameStateTmp != GameManager.gameState)
        {
            gameStateTmp = GameManager.gameState;
        }
        if (GameManager.gameState == GameState.playing)
        {            
            // When both speeds are zero there is no direction, so the last rotation is kept.
            if (boxMovecs.xSpeed != 0 || boxMovecs.ySpeed != 0)
            {
                // The ball's velocity direction in radians, the unit of the particle rotation.
                float angle = Mathf.Atan2(boxMovecs.ySpeed, boxMovecs.xSpeed);
                myPS.startRotation3D = new Vector3(0, 0, angle);
            }
        }
	}
}
