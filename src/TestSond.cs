/*
 * Holds an AndroidVolume reference; Start and Update do nothing.
 */
using UnityEngine;

public class TestSond : MonoBehaviour
{
	public AndroidVolume androidVolumecs;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
