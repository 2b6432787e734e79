/*
 * Jitters the object's rotation for a short time after a trigger, then puts back the local pose
 * saved in Start. SmallShake, MidShake and BigShake only act while shakeOK is true, and Update
 * sets shakeOK again once intensity reaches zero. So a new shake cannot start until the current
 * one has finished.
 */
using System;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	private Vector3 originPosition;

	private Quaternion originRotation;

	public float shake_decay;

	public float shake_intensity;

	private Vector3 posBefore;

	private Vector3 rotBefore;

	public bool shakeOK;

	private float shakeMulti;

	private void Start()
	{
		posBefore = base.gameObject.transform.localPosition;
		rotBefore = base.gameObject.transform.localEulerAngles;
	}

	private void Update()
	{
		// While intensity is positive, each frame adds a random offset in [-intensity, intensity],
		// scaled, to every component of the rotation captured at trigger time. It then lowers
		// intensity by shake_decay. With the 0.05 and 0.0025 the triggers set, this lasts about 20
		// frames.
		if (shake_intensity > 0f)
		{
			// Objects tagged MainCamera use a fixed 0.02 scale and ignore shakeMulti, so each
			// component moves at most 0.05 × 0.02 = 0.001.
			if (base.gameObject.CompareTag("MainCamera"))
			{
				base.transform.rotation = new Quaternion(originRotation.x + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * 0.02f, originRotation.y + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * 0.02f, originRotation.z + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * 0.02f, originRotation.w + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * 0.02f);
				shake_intensity -= shake_decay;
			}
			else
			{
				base.transform.rotation = new Quaternion(originRotation.x + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * shakeMulti, originRotation.y + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * shakeMulti, originRotation.z + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * shakeMulti, originRotation.w + UnityEngine.Random.Range(0f - shake_intensity, shake_intensity) * shakeMulti);
				shake_intensity -= shake_decay;
			}
		}
		else if (shake_intensity <= 0f && !shakeOK)
		{
			// This also runs on the first frame, because shakeOK starts false; without it, no
			// trigger would ever start a shake.
			shakeOK = true;
			base.gameObject.transform.localPosition = posBefore;
			base.gameObject.transform.localEulerAngles = rotBefore;
		}
	}

	/// <summary>
	/// The three triggers differ only in shakeMulti (0.05, 0.1, 0.2), which scales jitter on
	/// non-camera objects. BigShake gives up to 0.05 × 0.2 = 0.01 per component.
	/// </summary>
	public void SmallShake()
	{
		if (shakeOK)
		{
			originPosition = base.transform.position;
			originRotation = base.transform.rotation;
			shakeMulti = 0.05f;
			shake_intensity = 0.05f;
			shake_decay = 0.0025f;
			shakeOK = false;
		}
	}

	public void MidShake()
	{
		if (shakeOK)
		{
			originPosition = base.transform.position;
			originRotation = base.transform.rotation;
			shakeMulti = 0.1f;
			shake_intensity = 0.05f;
			shake_decay = 0.0025f;
			shakeOK = false;
		}
	}

	public void BigShake()
	{
		if (shakeOK)
		{
			originPosition = base.transform.position;
			originRotation = base.transform.rotation;
			shakeMulti = 0.2f;
			shake_intensity = 0.05f;
			shake_decay = 0.0025f;
			shakeOK = false;
		}
	}
}
