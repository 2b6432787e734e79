/*
 * Coroutine helper that waits delaySeconds, then runs the given action.
 */
using System;
using System.Collections;
using UnityEngine;

public class DelayToInvoke : MonoBehaviour
{
	public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		action();
	}
}
