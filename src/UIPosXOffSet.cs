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
    /// Applies pos as the local position 0.1 s after Start.
    /// </summary>
    IEnumerator DelaySetPos()
    {
        yield return new WaitForSeconds(0.1f);
        transform.localPosition = pos;
    }
}
