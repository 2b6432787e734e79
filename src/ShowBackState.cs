using UnityEngine;

public class ShowBackState : MonoBehaviour {
	// Use this for initialization
	void Start () {
        // Shows the shared menu render texture on this object's material.
        GetComponent<Renderer>().material.mainTexture = GlobalSetting.DRAVALIX_MenuRenderTexture;
	}
}
