/*
 * Rotates its object by the fixed Euler step in dir on every frame.
 */
using UnityEngine;

public class AutoRota : MonoBehaviour
{
	public Vector3 dir;

	private void Update()
	{
		base.transform.Rotate(dir);
		if (base.transform.localEulerAngles.z >= 360f)
		{
			base.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
	}
}
