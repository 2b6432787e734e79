/*
 * Moves the object up while the left BufButton is held and down while the right one is held, at
 * moveSpeed units per second, clamping world y to [-4, 4]; the frame rate is capped at 60.
 */
using UnityEngine;

public class TestMove : MonoBehaviour
{
	public bool move;

	public float moveSpeed = 12f;

	public BufButton left;

	public BufButton right;

	private void Start()
	{
		Application.targetFrameRate = 60;
	}

	private void Update()
	{
		if (left._bKeyDown)
		{
			// Translate moves in local space, while the clamp checks world y.
			base.transform.Translate(Vector3.up * moveSpeed * Time.deltaTime);
			if (base.transform.position.y > 4f)
			{
				base.transform.position = new Vector3(base.transform.position.x, 4f, base.transform.position.z);
			}
		}
		if (right._bKeyDown)
		{
			base.transform.Translate(Vector3.up * (0f - moveSpeed) * Time.deltaTime);
			if (base.transform.position.y < -4f)
			{
				base.transform.position = new Vector3(base.transform.position.x, -4f, base.transform.position.z);
			}
		}
	}
}
