/*
 * On enable, jumps to scaleBefore through a zero-length tween and then tweens to scaleAfter over
 * timer seconds; on disable, jumps back to scaleBefore.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIScaleChange : MonoBehaviour
{
    public Vector3 scaleBefore;
    public Vector3 scaleAfter;
    public float timer = 0.5f;
    void OnEnable()
    {
        transform.DOScale(scaleBefore, 0);
        StartCoroutine("ChangeScale");
    }

    IEnumerator ChangeScale()
    {
        transform.DOScale(scaleAfter, timer);
        yield return new WaitForSeconds(timer);
        StopAllCoroutines();
    }

    void OnDisable()
    {
        transform.DOScale(scaleBefore, 0);
    }
}
