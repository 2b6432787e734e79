using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UISmallBigChange : MonoBehaviour
{
    public bool change;
    Vector3 scaleBefore;
    public float timer = 0.5f;
    public float biggerMultiple = 1.2f;
    void Awake()
    {
        scaleBefore = transform.localScale;
    }
    // Use this for initialization
    void OnEnable()
    {
        // Started in OnEnable, not Start, so the loop starts again after the object is disabled
        // (which stops it) and enabled again.
        StartCoroutine("Change");    
    }

    IEnumerator Change()
    {
        while (true)
        {
            if (change)
            { 
            // One cycle is 2 * timer: grow by biggerMultiple, then shrink back.
            transform.DOScale(scaleBefore*biggerMultiple, timer);
            yield return new WaitForSeconds(timer);
            transform.DOScale(scaleBefore*1, timer);
            yield return new WaitForSeconds(timer);
            }
            else
            {
                // Once change is cleared, waits one full cycle so the tween can finish, then snaps
                // the scale back.
                if (transform.localScale != scaleBefore)
                { 
                   yield return new WaitForSeconds(timer*2); 
                    transform.localScale = scaleBefore;
                }
            }
            yield return 1;
        }
    }
}
