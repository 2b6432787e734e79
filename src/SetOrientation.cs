/*
 * Component whose Awake and Start are empty.
 */
using UnityEngine;

public class SetOrientation : MonoBehaviour {

	void Awake () {
    }

	void Start () {
	}

}
