using UnityEngine;

public class BombEff : MonoBehaviour
{
    public SceneAll0 sceneAllcs;

    /// <summary>
    /// The side is taken from the bomb's x: left half hits player 0, right half hits player 1, and
    /// only within 3 units of that player's paddle.
    /// </summary>
    void OnEnable()
    {
        int iPalyerIndex = 0;
        if (transform.position.x > 0)
            iPalyerIndex = 1;
        else
            iPalyerIndex = 0;
        if (Mathf.Abs(Vector3.Distance(transform.position, sceneAllcs.playerBlockcs[iPalyerIndex].transform.position)) < 3)
        {
            sceneAllcs.bloodAllcs[iPalyerIndex].ReduceBlood(5);
        }
    }
}
