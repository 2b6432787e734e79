/*
 * On Start, moves to the local pos only when iLanguage is 1 and mMenuType is 0.
 */
using UnityEngine;

public class PointsUIResetPos : MonoBehaviour {
	public Vector3 pos;
	void Start () {
		if (GlobalSetting.iLanguage == 1 && GlobalSetting.mMenuType == 0) {
			this.transform.localPosition = pos;
		}
	}
}
