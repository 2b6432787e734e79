/*
 * While enabled, pulses myReder's material between white at alphaEndValue and white at
 * alphaStartValue, each DOTween fade lasting timer seconds, so one cycle takes 2 * timer.
 * Disabling stops the loop.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIAlphaShow : MonoBehaviour
{
    public MeshRenderer myReder;
    public float timer;
    public float alphaEndValue;
    public float alphaStartValue;
    void OnEnable()
    {
        StartCoroutine("ChangApha");
    }

    IEnumerator ChangApha()
    {   
        while (true)
        {
            myReder.material.DOColor(new Color(1, 1, 1, alphaEndValue),timer);
            yield return new WaitForSeconds(timer);
            myReder.material.DOColor( new Color(1, 1, 1, alphaStartValue),timer);
            yield return new WaitForSeconds(timer);
        }
    }
        
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
