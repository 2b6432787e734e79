/*
 * While enabled, bobs this object up and down around the local y saved in Awake: up by yOff, back,
 * down by yOff, back. Each leg takes timer seconds with linear easing, so one cycle lasts 4 *
 * timer. A random start delay between 0 and timer puts copies that start together out of step with
 * one another.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIUpDown : MonoBehaviour
{
    public float timer;
    public float yOff;
    Vector3 posBefore;
    void Awake()
    {
        posBefore = transform.localPosition;
    }
    void OnEnable()
    {
        StartCoroutine("Alter");
    }

    IEnumerator Alter()
    {
        yield return new WaitForSeconds(Random.Range(0, timer));
        while (true)
        {
            transform.DOLocalMoveY(posBefore.y + yOff, timer).SetEase(Ease.Linear);
            yield return new WaitForSeconds(timer);
            transform.DOLocalMoveY(posBefore.y, timer).SetEase(Ease.Linear);
            yield return new WaitForSeconds(timer);
            transform.DOLocalMoveY(posBefore.y - yOff, timer).SetEase(Ease.Linear);
            yield return new WaitForSeconds(timer);
            transform.DOLocalMoveY(posBefore.y, timer).SetEase(Ease.Linear);
            yield return new WaitForSeconds(timer);
        }
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
