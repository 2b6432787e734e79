/*
 * On each enable, goes back to the world position saved in Awake, waits one frame, then moves to
 * pausePos in one second. It holds until pauseTime has passed since that move began, moves to
 * outPos in one second, and then deactivates itself.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIMove : MonoBehaviour
{
    Vector3 posBefore;
    public float pauseTime;
    public Vector3 pausePos;
    public Vector3 outPos;
    void Awake()
    {
        posBefore = transform.position;
    }
    // Use this for initialization
    void OnEnable()
    {
        transform.position = posBefore;
        StartCoroutine("Change");
    }

    IEnumerator Change()
    {
        yield return 1;
        transform.DOMove(pausePos, 1);
        yield return new WaitForSeconds(pauseTime);
        transform.DOMove(outPos, 1);
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
    }
}
