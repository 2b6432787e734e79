/*
 * Fills one player's power bar: Update reads uiAllcs.powerCount[pcIndex] and writes a tenth of it
 * to the material's _CutVal, so a count of 10 gives 1.0; enabling also starts a random looping
 * sprite.
 */
using UnityEngine;
using System.Collections;

public class PowerAll : MonoBehaviour {
	public int pcIndex;
	public UIAll0 uiAllcs;
	private float powerTmp;
	public MeshRenderer powerRender;
	public DRAVALIX_Sprite mySprite;
	public int whichBiaoQ;
	
	void OnEnable()
	{
		// -1 makes the first Update after enabling push the current count to the material.
		powerTmp = -1f;
		// The integer Range excludes its upper bound, so this picks 1 to 12.
		whichBiaoQ = Random.Range(1,13);

		StartCoroutine("DelayToDo");
	}

	IEnumerator DelayToDo()
	{
		yield return new WaitForSeconds(0.2f);
		mySprite.Play("biao" + whichBiaoQ,0.25f,mySprite.LOOP);
	}

	void OnDisable()
	{
		powerTmp = -1f;
	}


	// Update is called once per frame
	void Update () {
		if(powerTmp != uiAllcs.powerCount[pcIndex]){
			powerTmp = uiAllcs.powerCount[pcIndex];
			powerRender.material.SetFloat("_CutVal",powerTmp * 0.1f);
		}
	}
}
