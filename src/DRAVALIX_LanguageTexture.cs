/*
 * Replaces the object's main texture on wake with a same-named Texture2D loaded from Resources
 * under GlobalSetting.GetLangPath("Textures"), keeping the original if none loads.
 */
using UnityEngine;

public class DRAVALIX_LanguageTexture : MonoBehaviour
{

	void Awake()
	{
		MeshRenderer meshRen = transform.GetComponent<MeshRenderer>();
		MeshFilter meshFilter = transform.GetComponent<MeshFilter>();
		if (meshRen != null && meshFilter != null && transform.gameObject.GetComponent<Renderer>().sharedMaterial != null
			&& transform.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture != null)
		{
			string path = GlobalSetting.GetLangPath("Textures");
			string orgTexName = transform.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture.name;
			// The path prefix is joined to the texture name with no separator added.
			Texture2D newTexture = Resources.Load(path + orgTexName, typeof(Texture2D)) as Texture2D; 
			if (newTexture != null)
			{
				// Assigning through sharedMaterial changes every renderer using that material.
				transform.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture = newTexture;
			}
		}
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
	}
}
