/*
 * While enabled, keeps stretching this object's x scale and tweening it back, each half taking 0.1
 * s. With changeXBig the base is the scale saved in Awake, and it stretches to base.x *
 * changeMulti. With changeXSmall the base is 0.65 of that scale. changeXBig wins when both flags
 * are set, and with neither set the loop only waits a frame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIPScaleBigSmall : MonoBehaviour
{
    public bool changeXBig;
    public bool changeXSmall;
    public float changeMulti;
    Vector3 scaleBefore;
    Vector3 scaleBeforeTmp;
    void Awake()
    {
        scaleBefore = this.transform.localScale;
    }
    // Use this for initialization
    void OnEnable()
    {
        StartCoroutine("Change");
    }
    void Start()
    {

    }
    IEnumerator Change()
    {
        yield return 1;
        while (true)
        {
            if (changeXBig)
            { 
                // Tweens on this transform are killed before the scale snaps back, so an
                // unfinished tween cannot fight the reset.
                DOTween.Kill(transform);
                if (transform.localScale != scaleBefore)
                {
                    transform.localScale = scaleBefore;
                }//该UI自带了放大系数，这里重新赋值
                transform.DOScaleX(scaleBefore.x * changeMulti, 0.1f).SetEase(Ease.OutCubic); //从左到右
                yield return new WaitForSeconds(0.1f);
                transform.DOScaleX(scaleBefore.x, 0.1f).SetEase(Ease.InCubic); //从左到右
                yield return new WaitForSeconds(0.1f);
            }
            else if (changeXSmall)
            {
                DOTween.Kill(transform);
                // With base x 1 and changeMulti 1.2, for example, the x scale snaps to 0.65,
                // stretches to 0.78, then tweens to 1, and on the next pass snaps back to 0.65.
                if (transform.localScale != scaleBefore*0.65f)
                {
                    transform.localScale = scaleBefore*0.65f;
                }//该UI自带了放大系数，这里重新赋值
                transform.DOScaleX(scaleBefore.x * changeMulti * 0.65f, 0.1f).SetEase(Ease.OutCubic); //从左到右
                yield return new WaitForSeconds(0.1f);
                transform.DOScaleX(scaleBefore.x, 0.1f).SetEase(Ease.InCubic); //从左到右
                yield return new WaitForSeconds(0.1f);
            }
            yield return 1;
        }
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
