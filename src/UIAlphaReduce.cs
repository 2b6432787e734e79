/*
 * On each enable, sets the renderer's material to opaque white at once, then after stayTime fades
 * its alpha to alphaEndValue over timer seconds with DOTween. Disabling stops the waiting
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class UIAlphaReduce : MonoBehaviour
{
    public MeshRenderer myRender;
    Color colorBefore;
    public float stayTime;
    public float alphaStartValue;
    public float alphaEndValue;
    public float timer = 0.5f;
    void Awake()
    {
        colorBefore = myRender.material.color;
    }
    
    void OnEnable()
    {
		myRender.material.DOColor (new Color (1, 1, 1, 1), 0);
		StartCoroutine ("Change");
    }

	IEnumerator Change()
    {//显示UI一段时间后淡出
		yield return new WaitForSeconds (stayTime);
		myRender.material.DOColor (new Color (1, 1, 1, alphaEndValue), timer);
		yield return new WaitForSeconds(timer);//等待淡出完成
    }
	
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
