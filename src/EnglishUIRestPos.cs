/*
 * At start, moves the object to pos when GlobalSetting.iLanguage is 0.
 */
using UnityEngine;

public class EnglishUIRestPos : MonoBehaviour
{
	public Vector3 pos;

	private void Start()
	{
		if (GlobalSetting.iLanguage == 0)
		{
			base.transform.localPosition = pos;
		}
	}
}
