/*
 * While enabled, pulses this object's scale up by blowSize and back with DOTween, each half taking
 * betweenTime; with the defaults it goes from 1 to 1.05 and back in 0.2 s. With isOnce it stops
 * after one pulse. OnEnable records the current scale as the base, and OnDisable restores it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIBigSmall : MonoBehaviour
{
    private Vector3 scaleBefore;
    public float blowSize = 1.05f;
    public float betweenTime = 0.1f; //拉伸时间
    public Ease myEase = Ease.Flash;
    public bool isOnce = false;
    int index;
    public bool getScaleAwake = true;
    void Awake()
    {
        if (getScaleAwake)
        {
            scaleBefore = transform.localScale;
        }
    }

    void OnEnable()
    {
        scaleBefore = this.transform.localScale;
        transform.localScale = scaleBefore;
        StartCoroutine("ChangeSclae");

    }
    /// <summary>
    /// 初始化时执行
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeSclae()
    {
        while (true)
        {

            transform.DOScale(scaleBefore * blowSize, betweenTime).SetEase(myEase); //从左到右
            yield return new WaitForSeconds(betweenTime);
            transform.DOScale(scaleBefore, betweenTime).SetEase(myEase); //从左到右
            yield return new WaitForSeconds(betweenTime);
            //判定是否只播放一次
            if (isOnce)
            {
                // With isOnce set, the component disables itself after one pulse.
                StopAllCoroutines();
                this.enabled = false;
                yield return 1;
            }
        }
    }
    void OnDisable()
    {
        // The tweens are killed first, so a half-finished tween cannot change the scale after it
        // is restored.
        DOTween.Kill(transform);
        StopAllCoroutines();
        transform.localScale = scaleBefore;
    }
}
