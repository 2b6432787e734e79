/*
 * Scrolls the main texture of this object's material by moving its texture offset along y, x or
 * both, one step of speed per fixed update. Start picks the renderer by the object's name: a name
 * containing "Mesh" uses MeshRenderer, "Skinned" uses SkinnedMeshRenderer, and any other name uses
 * SpriteRenderer. It then starts one coroutine for each axis that is switched on.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Off Set Move.cs. 
/// </summary>
public class OffSetMove : MonoBehaviour {
	Material myMaterial;//物体材质
	public bool yOffSet = false;
	public bool xOffSet = false;
	public float speed = 0.0015f;//滚动速度
	//最小、大，<0则是和材质关联
	public float xMax = -1;
	public float yMax = -1;
	void Start () {
		if (gameObject.name.Contains ("Mesh")) {
			myMaterial = transform.GetComponent<MeshRenderer> ().material;	
		} else if (gameObject.name.Contains ("Skinned")) {
			myMaterial = transform.GetComponent<SkinnedMeshRenderer> ().material;
		} else {
			myMaterial = transform.GetComponent<SpriteRenderer> ().material;	
		}
		if (yOffSet) {
			StartCoroutine ("SetYOffSet");
		}
		if (xOffSet) {
			StartCoroutine ("SetXOffSet");
		}
	}
	float offsetY; 
	Vector2 offset;
	//动画
	IEnumerator SetYOffSet()
	{
		while (true) {
			// The offset wraps to 0 once it passes 1; with speed 0.0015 that happens after 667
			// steps.
			offsetY = offsetY + speed;
			if (offsetY > 1) {
				offsetY = 0;
			}
			offset = new Vector2 (0, offsetY);
			myMaterial.SetTextureOffset ("_MainTex", offset);
			yield return new WaitForFixedUpdate ();
		}
	}

	float offsetX; 
	Vector2 offset2;
	IEnumerator SetXOffSet()
	{
		while (true) {
			offsetX = offsetX + speed;
			if (offsetX > 1) {
				offsetX = 0;
			}
			offset2 = new Vector2 (offsetX, 0);
			myMaterial.SetTextureOffset ("_MainTex", offset2);
			yield return new WaitForFixedUpdate ();
		}
	}
}
