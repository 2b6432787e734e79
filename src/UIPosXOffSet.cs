using UnityEngine;
using System.Collections;

public class UIPosXOffSet : MonoBehaviour
{
    public Vector3 pos;
    void Start()
    {
        StartCoroutine("DelaySetPos");
    }

    /// <summary>
    /// Only waits; pos is never applied.
    /// </summary>
    IEnumerator DelaySetPos()
    {
        yield return new WaitForSeconds(0.1f);
    }
}
