/*
 * On each enable, sets the sprite's material to opaque white through a zero-length DOTween, then
 * fades its alpha to alphaEndValue over timer seconds. Disabling stops the coroutine, which only
 * waits out the fade.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UISpriteAphaReduce : MonoBehaviour
{
    public SpriteRenderer myRender;
    Color colorBefore;
    public float alphaStartValue;
    public float alphaEndValue;
    public float timer = 0.5f;
    void Awake()
    {
       colorBefore = myRender.material.color;
    }
    
    void OnEnable()
    {
        myRender.material.DOColor(new Color(1, 1, 1, 1), 0);
        StartCoroutine("Change");
    }

    IEnumerator Change()
    {
        myRender.material.DOColor(new Color(1, 1, 1, alphaEndValue), timer);
        yield return new WaitForSeconds(timer);
    }
    
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
