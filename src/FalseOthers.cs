/*
 * Deactivates every object in others whenever this component is disabled.
 */
using UnityEngine;

public class FalseOthers : MonoBehaviour
{
	public GameObject[] others;

	private void Start()
	{
	}

	private void OnDisable()
	{
		for (int i = 0; i < others.Length; i++)
		{
			others[i].SetActive(value: false);
		}
	}
}
