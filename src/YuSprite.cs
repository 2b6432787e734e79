/*
 * Shows a language-dependent sprite on the attached SpriteRenderer. Awake builds a resource path
 * from GlobalSetting.GetLangPath("Sprites") and the current sprite's name. Start loads that path
 * only when both frame arrays are empty. Otherwise OnEnable cycles spritesCN when iLanguage is 1
 * and that array has frames, or spritesEN when it has frames. Frames change every quarter second
 * until OnDisable stops the cycle.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("DRAVALIX Toolkit/YuSprite")]
public class YuSprite : MonoBehaviour
{
    private string path;

    private Sprite loadSprite;

    private string spriteName;

    private SpriteRenderer myRender;

    public Sprite[] spritesEN;

    public Sprite[] spritesCN;

    private int picIndex;

    private void Awake()
    {
        // Awake needs a SpriteRenderer with a sprite already set, because the sprite's name is
        // read at once.
        myRender = base.transform.GetComponent<SpriteRenderer>();
        spriteName = myRender.sprite.name;
        // Substring(0, Length) keeps the whole name, so the path is the folder path followed by
        // the full sprite name.
        path = GlobalSetting.GetLangPath("Sprites") + spriteName.Substring(0, spriteName.Length);
    }

    private void Start()
    {
        // When neither array has frames, the sprite comes from Resources; if nothing is found
        // there, Load returns null and the renderer shows no sprite.
        if (spritesEN.Length <= 0 && spritesCN.Length <= 0)
        {
            loadSprite = Resources.Load<Sprite>(path);
            myRender.sprite = loadSprite;
        }
    }

    private void OnEnable()
    {
        // The coroutine is started by name, and StopAllCoroutines ends it on disable. If iLanguage
        // is 1 but spritesCN is empty, the spritesEN frames are used.
        if (GlobalSetting.iLanguage == 1 && spritesCN.Length > 0)
        {
            StartCoroutine("PlayTexCN");
        }
        else if (spritesEN.Length > 0)
        {
            StartCoroutine("PlayTexEN");
        }
    }

    private IEnumerator PlayTexCN()
    {
        while (true)
        {
            // With 4 frames, picIndex runs 0, 1, 2, 3 and then back to 0, so each frame shows in
            // order.
            myRender.sprite = spritesCN[picIndex % spritesCN.Length];
            yield return new WaitForSeconds(0.25f);
            // picIndex is not reset on disable, so re-enabling resumes from the last frame; it is
            // shared by both arrays, so it is taken within the array shown.
            picIndex++;
            if (picIndex >= spritesCN.Length)
            {
                picIndex = 0;
            }
            // Yielding 1 waits one more frame on top of the 0.25 second wait before the next
            // sprite is set.
            yield return 1;
        }
    }

    private IEnumerator PlayTexEN()
    {
        while (true)
        {
            // Same cycle as PlayTexCN, run over the spritesEN frames.
            myRender.sprite = spritesEN[picIndex % spritesEN.Length];
            yield return new WaitForSeconds(0.25f);
            picIndex++;
            if (picIndex >= spritesEN.Length)
            {
                picIndex = 0;
            }
            yield return 1;
        }
    }

    private void OnDisable()
    {
        // Stopping here means a later OnEnable runs only the new cycle, not one next to an older
        // one.
        StopAllCoroutines();
    }
}
