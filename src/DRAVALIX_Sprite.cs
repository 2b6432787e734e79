/*
 * Shows one frame of a packed sprite atlas on a generated quad and can animate through frame
 * ranges. Awake swaps in language-specific texture and frame data from Resources, builds the quad
 * and calls Init. Init parses frame data once per asset into the shared
 * LoadJson.mTexturePackerInfo list and shows the named frame. Play(string) resolves a name prefix
 * to a frame range and starts PlayX, which calls the index overload each frame to advance by time
 * and wrap mode. SetTexture reshapes the quad's vertices to the frame's trimmed bounds and sets
 * its UVs to the frame's place in the atlas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("DRAVALIX Toolkit/DRAVALIX_Sprite")]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class DRAVALIX_Sprite : MonoBehaviour
{
    #region Sprite

    public TextAsset spriteData;

    public string mSpriteName;

    public List<ESpriteFrameInfo> mSpriteFrameInfo;

    public bool bHFlip = false;

    public bool bVFlip = false;

    public String[] strFileNameList;

    private float fTextureSizeX, fTextureSizeY;

    private string mLastFileName;

    #endregion

    #region START

    public bool PlayAutomatically = false;

    public string mAnimationName;

    public String[] strAnimationList;

    /// <summary>
    /// LOOP, ONCE and PINGPONG are the values that mWrapMode and the iMode arguments are compared
    /// against.
    /// </summary>
    [HideInInspector]
    public int LOOP = 1;
    [HideInInspector]
    public int ONCE = 2;
    [HideInInspector]
    public int PINGPONG = 3;

    /// <summary>
    /// Seconds per frame while animating.
    /// </summary>
    public float mfSpeed = 0.05f;

    public int mWrapMode = 1;

    private int iCurIndex = -1;

    private int iCurMode = -1;

    private int miDirection = 1;

    /// <summary>
    /// Start and end frame indices of the current range. Any matching index beats the starting
    /// values of 1000 and -1.
    /// </summary>
    private int miStart = 1000;

    private int miEnd = -1;

    private float fPassTime = 0.0f;

    private bool bPlaying = false;

    private Mesh mesh;
    #endregion

    private void Awake()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mr != null && mf != null)
        {
            if (gameObject.GetComponent<Renderer>().sharedMaterial != null)
            {
                // A language value of 0 or below loads from Textures_EN/ and any other from
                // Textures_CN/. A found texture with the same name goes onto the shared material,
                // so every renderer using that material changes.
                string strlanPath = (GlobalSetting.iLanguage <= 0) ? "Textures_EN/" : "Textures_CN/";
                var nowResourcesName = gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture.name;
                Texture2D langTex2D = Resources.Load(strlanPath + nowResourcesName, typeof(Texture2D)) as Texture2D;
                if (langTex2D != null)
                {
                    gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture = langTex2D;
                }
               
                
                if (spriteData != null)
                {
                    TextAsset langJSON = Resources.Load(strlanPath + spriteData.name,typeof(TextAsset)) as TextAsset;
                    if (langJSON != null)
                    {
                        spriteData = langJSON;
                        // The parsed frames belonged to the replaced data, so they are dropped.
                        mSpriteFrameInfo = null;
                    }
                }
            }
        }

        // The quad must exist before Init runs, because Init ends in SetTexture, which writes into
        // mesh.
        BuildMesh();
        Init();
    }

    public void Init()
    {
        if (spriteData != null)
        {
            if (LoadJson.mTexturePackerInfo == null)
                LoadJson.mTexturePackerInfo = new List<structTexturePacker>();

            int ibIndex = 0;
            // A cache entry matches only by both file name and the same asset, so a different
            // asset with the same name is parsed anew.
            for (; ibIndex < LoadJson.mTexturePackerInfo.Count; ibIndex++)
            {
                if (spriteData.name.Equals(LoadJson.mTexturePackerInfo[ibIndex].mFileName))
                {
                    if (spriteData == LoadJson.mTexturePackerInfo[ibIndex].mTxtAsset)
                    {
                        mSpriteFrameInfo = LoadJson.mTexturePackerInfo[ibIndex].mFrameInfo;
                        fTextureSizeX = LoadJson.mTexturePackerInfo[ibIndex].fWidth;
                        fTextureSizeY = LoadJson.mTexturePackerInfo[ibIndex].fHeight;
                        break;
                    }
                }
            }


            // Leaving the loop without a break means no match, so the data is parsed once and
            // stored for every later sprite that uses it.
            if (ibIndex >= LoadJson.mTexturePackerInfo.Count)
            {
                structTexturePacker mStrTexture = ESpriteUtility.analysisTexturePacker(spriteData);
                LoadJson.mTexturePackerInfo.Add(mStrTexture);
                mSpriteFrameInfo = mStrTexture.mFrameInfo;
                fTextureSizeX = mStrTexture.fWidth;
                fTextureSizeY = mStrTexture.fHeight;
            }

            // With no name set, the first frame is shown.
            if (mSpriteName == null)
                mSpriteName = GetFileList()[0];

            SetTexture(mSpriteName);
        }
    }

    public string[] GetFileList()
    {
        if (mSpriteFrameInfo != null)
        {
            // Rebuilt from the frames when they are loaded; otherwise the previous array, possibly
            // null, is returned.
            strFileNameList = new String[mSpriteFrameInfo.Count];
            for (int i = 0; i < strFileNameList.Length; i++)
            {
                strFileNameList[i] = mSpriteFrameInfo[i].filename;
            }
        }
        return strFileNameList;
    }

    public string[] GetAnimationList()
    {
        if (mSpriteFrameInfo != null)
        {
            int i, j;
            int AnimNameLen;
            int iaCount = 0;
            int iAnimFragment;
            string ipAnimName;
            string[] pAnimName = new String[mSpriteFrameInfo.Count];

            for (j = 0; j < mSpriteFrameInfo.Count; j++)
            {
                // The animation name is the part before the last '_', searched from the end down
                // to index 4. So "walk_01" gives "walk", while "abcdef" with no '_' keeps its
                // first three characters, "abc".
                AnimNameLen = mSpriteFrameInfo[j].filename.Length - 1;
                for (; AnimNameLen > 3; AnimNameLen--)
                {
                    if (mSpriteFrameInfo[j].filename[AnimNameLen] == '_')
                        break;
                }

                ipAnimName = mSpriteFrameInfo[j].filename.Substring(0, AnimNameLen);
                iAnimFragment = 0;
                // Names already collected are skipped.
                for (i = 0; i < iaCount; i++)
                {
                    if (pAnimName[i].Equals(ipAnimName))
                        break;
                }
                if (i >= iaCount)
                {
                    // A prefix becomes an animation only if at least two frames from here on start
                    // with it, so single stills are left out.
                    for (i = j; i < mSpriteFrameInfo.Count; i++)
                    {
                        if (mSpriteFrameInfo[i].filename.IndexOf(ipAnimName) == 0)
                            iAnimFragment++;
                    }

                    if (iAnimFragment >= 2)
                    {
                        pAnimName[iaCount] = ipAnimName;
                        iaCount++;
                    }
                }
            }

            // When no animation is found, the previous list is kept.
            if (iaCount > 0)
            {
                strAnimationList = new String[iaCount];
                for (i = 0; i < iaCount; i++)
                    strAnimationList[i] = pAnimName[i];
            }
        }
        return strAnimationList;
    }

    private void BuildMesh()
    {
        // A unit quad centered on the origin. Vertices 0 to 3 are left-bottom, right-top,
        // right-bottom and left-top, the same corner order SetTexture uses for UVs. The two
        // triangles are 0,1,2 and 1,0,3.
        Vector2 vLeftDown = new Vector2(0.0f, 0.0f);
        Vector2 vRightTop = new Vector2(1.0f, 1.0f);
        Vector2 vRightDown = new Vector2(1.0f, 0.0f);
        Vector2 vLeftTop = new Vector2(0.0f, 1.0f);
        Vector2[] uvs =  new Vector2[] { vLeftDown, vRightTop, vRightDown, vLeftTop };

        Vector3 p0 = new Vector3(-0.5f, -0.5f, 0);
        Vector3 p1 = new Vector3(0.5f, 0.5f, 0);
        Vector3 p2 = new Vector3(0.5f, -0.5f, 0);
        Vector3 p3 = new Vector3(-0.5f, 0.5f, 0);
        Vector3[] vertices = new Vector3[] { p0, p1, p2, p3 };


		// Normals point to -z, toward a camera looking along +z.
		Vector3 n0 = new Vector3(0.0f, 0.0f, -1.0f);
        Vector3[] normals = new Vector3[] { n0, n0, n0, n0 };

        Vector4 t0 = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
        Vector4[] tangents = new Vector4[] { t0, t0, t0, t0 };

        mesh = new Mesh();
        mesh.name = "Quad_Mesh";
        // HideAndDontSave keeps the generated mesh out of the saved scene, and OnDestroy frees it.
        mesh.hideFlags = HideFlags.HideAndDontSave;
        GetComponent<MeshFilter>().mesh = mesh;
        mesh.Clear();

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.tangents = tangents;
        mesh.uv = uvs;
        mesh.triangles = new int[] { 0, 1, 2, 1, 0, 3 };     
    }

    private void OnEnable()
    {
        // Re-enabling always restarts playback from the range start.
        iCurIndex = iCurMode = -1;
        fPassTime = 0.0f;
        bPlaying = false;

        // Autoplay runs only in play mode, since the component also runs in the editor.
        if (Application.isPlaying && PlayAutomatically)
        {
            Play(mAnimationName, mfSpeed, mWrapMode);
        }
    }

    private void OnDestroy()
    {
        if (mesh)
        {
            // Destroy cannot be used outside play mode, so the editor path uses DestroyImmediate.
            if (Application.isPlaying)
                Destroy(mesh);
            else
                DestroyImmediate(mesh);
        }

        Resources.UnloadUnusedAssets();
    }

    public bool isPlaying()
    {
        return bPlaying;
    }

    public int GetCurIndex()
    {
        return iCurIndex;
    }

    private IEnumerator PlayX()
    {
        while (true)
        {
            Play(miStart, miEnd, mfSpeed, mWrapMode);
            // Waits one frame between steps. The loop ends after the step that stops playback, as
            // in ONCE mode.
            yield return 1;
            if (bPlaying == false)
                break;
        }
    }

    public void Stop()
    {
        if (bPlaying)
        {
            bPlaying = false;
            StopCoroutine("PlayX");
        }
    }

    public void Play(string strFileName, float fSpeed, int iMode)
    {
        // Only a new name recomputes the range. Repeating the current name while it plays changes
        // nothing, not even speed or mode.
        if (mLastFileName == null || !mLastFileName.Equals(strFileName))
        {
            mLastFileName = strFileName;
            miStart = 1000;
            miEnd = -1;
            for (int i = 0; i < mSpriteFrameInfo.Count; i++)
            {
                // IndexOf returning 0 means the frame name starts with strFileName. For example,
                // "walk" matching the first eight frames, walk_00 to walk_07, gives the range
                // 0..7.
                if (mSpriteFrameInfo[i].filename.IndexOf(strFileName) == 0)
                {
                    if (i < miStart)
                        miStart = i;
                    if (i > miEnd)
                        miEnd = i;
                }
            }
            // A new name stops the running coroutine and forces a restart on the new range.
            StopCoroutine("PlayX");
            bPlaying = false;
        }

        if (!bPlaying)
        {
            mfSpeed = fSpeed;
            mWrapMode = iMode;
            StartCoroutine("PlayX");
        }
    }

    public void Play(int iStartIndex, int iEndIndex, float fSpeed, int iMode)
    {
        // A fresh start, a mode change or a stopped state resets to iStartIndex, forward direction
        // and zero elapsed time.
        if (iCurIndex < 0 || iCurMode != iMode || !bPlaying)
        {
            iCurIndex = iStartIndex;
            iCurMode = iMode;
            bPlaying = true;
            miDirection = 1;
            fPassTime = 0.0f;
        }

        if (!bPlaying)
            return;

        fPassTime += Time.deltaTime;

        // At most one frame step happens per call. Subtracting fSpeed keeps the leftover time, so
        // the rate stays steady.
        if (fPassTime >= fSpeed)
        {
            iCurIndex += miDirection;

            if ((iCurIndex > iEndIndex) && (iCurMode == LOOP))
            {
                iCurIndex = iStartIndex;
            }
            else if ((iCurIndex > iEndIndex) && (iCurMode == ONCE))
            {
                iCurIndex = iEndIndex;
                bPlaying = false;
            }
            else if (iCurMode == PINGPONG)
            {
                // Ping-pong bounces off both ends: the range 2..4 plays 2, 3, 4, 3, 2, 3.
                if (iCurIndex >= iEndIndex)
                {
                    iCurIndex = iEndIndex;
                    miDirection *= -1;
                }
                else if (iCurIndex <= iStartIndex)
                {
                    iCurIndex = iStartIndex;
                    miDirection *= -1;
                }
            }
            fPassTime -= fSpeed;
        }

        SetTexture(iCurIndex);
    }

    public void SetTexture(string strName)
    {
        if (mSpriteFrameInfo == null)
        {
            Init();
        }

        for (int i = 0; i < mSpriteFrameInfo.Count; i++)
        {
            // This is a substring match, not a prefix match: the first frame whose name includes
            // strName anywhere is used, and nothing changes if none does.
            if (mSpriteFrameInfo[i].filename.Contains(strName))
            {
                SetTexture(i);
                break;
            }
        }
    }

    public void SetTexture(int index)
    {
        if (mSpriteFrameInfo == null)
        {
            Init();
        }

        // Vertices place the trimmed rectangle inside the untrimmed source size, mapped to
        // -0.5..0.5, with y flipped because frame data counts y downward. For a 100x100 source
        // with a trim at 10,20 of size 50x60, x runs from -0.4 to 0.1 and y from -0.3 to 0.3.
        float originX = mSpriteFrameInfo[index].mSourceSize.x;
        float originY = mSpriteFrameInfo[index].mSourceSize.y;

        float halfOriginX = originX / 2;
        float halfOriginY = originY / 2;

        float spriteSourceX = mSpriteFrameInfo[index].mSpriteSourceSize.x;
        float spriteSourceY = mSpriteFrameInfo[index].mSpriteSourceSize.y;
        float spriteSourceWidth = mSpriteFrameInfo[index].mSpriteSourceSize.width;
        float spriteSourceHeight = mSpriteFrameInfo[index].mSpriteSourceSize.height;

        Vector3 p0 = new Vector3((0 - halfOriginX + spriteSourceX) / originX, -(spriteSourceY + spriteSourceHeight - halfOriginY) / originY, 0);
        Vector3 p1 = new Vector3((spriteSourceX + spriteSourceWidth - halfOriginX) / originX, (halfOriginY - spriteSourceY) / originY, 0);
        Vector3 p2 = new Vector3((spriteSourceX + spriteSourceWidth - halfOriginX) / originX, -(spriteSourceY + spriteSourceHeight - halfOriginY) / originY, 0);
        Vector3 p3 = new Vector3((0 - halfOriginX + spriteSourceX) / originX, (halfOriginY - spriteSourceY) / originY, 0);


        if (!mSpriteFrameInfo[index].isRotated)
        {

            // UVs divide the atlas rectangle by the atlas size and flip y. With an atlas height of
            // 512, a frame at y 0 with height 64 gets v from 0.875 to 1.
            float xM = mSpriteFrameInfo[index].mFrame.x / fTextureSizeX;
            float widthM = mSpriteFrameInfo[index].mFrame.width / fTextureSizeX;
            float yM = (fTextureSizeY - (mSpriteFrameInfo[index].mFrame.y +
                                         mSpriteFrameInfo[index].mFrame.height)) / fTextureSizeY;
            float heightM = mSpriteFrameInfo[index].mFrame.height / fTextureSizeY;

            Vector2 vLeftDown = new Vector2(xM, yM);
            Vector2 vRightTop = new Vector2(xM + widthM, yM + heightM);
            Vector2 vRightDown = new Vector2(xM + widthM, yM);
            Vector2 vLeftTop = new Vector2(xM, yM + heightM);

            // Flipping hands a different UV corner to each vertex instead of moving the vertices.
            if (!bHFlip && !bVFlip)
            {
                mesh.uv = new Vector2[] { vLeftDown, vRightTop, vRightDown, vLeftTop };
            }
            else if (bHFlip && !bVFlip)
            {
                mesh.uv = new Vector2[] { vRightDown, vLeftTop, vLeftDown, vRightTop };
            }
            else if (!bHFlip && bVFlip)
            {
                mesh.uv = new Vector2[] { vLeftTop, vRightDown, vRightTop, vLeftDown };
            }
            else if (bHFlip && bVFlip)
            {
                mesh.uv = new Vector2[] { vRightTop, vLeftDown, vLeftTop, vRightDown };
            }

            mesh.vertices = new Vector3[] { p0, p1, p2, p3 };
        }
        else
        {
            float xM = mSpriteFrameInfo[index].mFrame.x / fTextureSizeX;
            // A rotated frame is stored turned in the atlas, so its width and height trade places
            // in the UV rectangle.
            float widthM = mSpriteFrameInfo[index].mFrame.height / fTextureSizeX;
            float yM = (fTextureSizeY - (mSpriteFrameInfo[index].mFrame.y +
                                         mSpriteFrameInfo[index].mFrame.width)) / fTextureSizeY;
            float heightM = mSpriteFrameInfo[index].mFrame.width / fTextureSizeY;

            Vector2 vLeftDown = new Vector2(xM, yM);
            Vector2 vRightTop = new Vector2(xM + widthM, yM + heightM);
            Vector2 vRightDown = new Vector2(xM + widthM, yM);
            Vector2 vLeftTop = new Vector2(xM, yM + heightM);

            if (!bHFlip && !bVFlip)
            {
                mesh.uv = new Vector2[] { vLeftDown, vRightTop, vRightDown, vLeftTop };
            }
            else if (bHFlip && !bVFlip)
            {
                mesh.uv = new Vector2[] { vLeftTop, vRightDown, vRightTop, vLeftDown };
            }
            else if (!bHFlip && bVFlip)
            {
                mesh.uv = new Vector2[] { vRightDown, vLeftTop, vLeftDown, vRightTop };
            }
            else if (bHFlip && bVFlip)
            {
                mesh.uv = new Vector2[] { vRightTop, vLeftDown, vLeftTop, vRightDown };
            }

            // This vertex order pairs each UV corner with the position a quarter turn away,
            // undoing the stored rotation.
            mesh.vertices = new Vector3[] { p2, p3, p1, p0 };
        }
    }
}
