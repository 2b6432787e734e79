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
        int iPlayerIndex = 0;
        if (transform.position.x > 0)
            iPlayerIndex = 1;
        else
            iPlayerIndex = 0;
        if (Mathf.Abs(Vector3.Distance(transform.position, sceneAllcs.playerBlockcs[iPlayerIndex].transform.position)) < 3)
        {
            sceneAllcs.bloodAllcs[iPlayerIndex].ReduceBlood(5);
        }
    }
}
