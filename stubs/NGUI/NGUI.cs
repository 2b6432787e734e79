// Stand-in for NGUI (not served by a registry): UILabel, whose text the program shows as a [text]
// line, and NGUITools.AddChild.
using UnityEngine;

public class UILabel : MonoBehaviour, IShownText
{
    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] int mWidth = 100;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
    public int width { get { return mWidth; } set { mWidth = value; } }
    string IShownText.ShownText => mText;
}

public static class NGUITools
{
    /// <summary>A copy of the prefab as a child of the parent, at the parent's origin, unrotated and unscaled, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}
