/*
 * On each enable, jumps to scaleMultiple times the scale saved in Awake and shrinks back to it
 * over timer seconds with DOTween; with the defaults it goes from 2x to 1x in one second.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIToSmall : MonoBehaviour
{
    Vector3 scaleBefore;
    public float scaleMultiple = 2;
    public float timer = 1;
    void Awake()
    {
        scaleBefore = this.transform.localScale;
        
    }
    void OnEnable()
    {
        transform.localScale = scaleBefore * scaleMultiple;
        StartCoroutine("Change");
    }

    IEnumerator Change()
    {
        transform.DOScale(scaleBefore, timer);
        yield return new WaitForSeconds(timer);
        yield return 1;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
