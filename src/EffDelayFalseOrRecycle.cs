/*
 * When enabled, waits delayTime seconds, then deactivates, pools or destroys the object. Only the
 * first flag set among setFalse, recycle and destroy acts, and disabling the object cancels the
 * wait.
 */
using System.Collections;
using UnityEngine;

public class EffDelayFalseOrRecycle : MonoBehaviour
{
	public float delayTime = 0.1f;

	public bool setFalse;

	public bool recycle;

	public bool destroy;

	private void OnEnable()
	{
		StartCoroutine("DelayToDo");
	}

	private IEnumerator DelayToDo()
	{
		yield return new WaitForSeconds(delayTime);
		if (setFalse)
		{
			base.gameObject.SetActive(value: false);
		}
		else if (recycle)
		{
			ObjectPool.PushObjectToPool(base.gameObject);
		}
		else if (destroy)
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}
}
