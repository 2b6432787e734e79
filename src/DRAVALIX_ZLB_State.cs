using UnityEngine;

/// <summary>
/// Shows link and network readiness each frame; the whole text object is hidden when disabled or no
/// DRAVALIX_ZLB instance exists.
/// </summary>
public class DRAVALIX_ZLB_State : MonoBehaviour {
	[SerializeField] UILabel labelZLBState_Connect;
	[SerializeField] UILabel labelZLBState_Net;
	[SerializeField] GameObject objZLB_Text;

	public bool ShowZLBState = true;

	void Start () {
	}

	void Update () {
		if( ShowZLBState && (DRAVALIX_ZLB.instance != null)) {
			objZLB_Text.SetActive(true);

			labelZLBState_Connect.text = DRAVALIX_ZLB.instance.IsConnected() ? "OK" : "NO";
				
			labelZLBState_Net.text = DRAVALIX_ZLB.instance.bGetQRCode ? "OK" : "NO";
		}else {
			objZLB_Text.SetActive(false);
		}
	}
}
