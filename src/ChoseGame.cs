/*
 * Animates one set of three game pictures between fixed slots for the ChoseAll carousel. Awake
 * records each picture's starting position and scale as the slots. ChangeScaleAndPos then tweens
 * the pictures into a rotation of those slots chosen by choseAllcs.showIndex, puts the current
 * game's texture on picture showIndex and swaps the name texture. Only the instance with pcIndex 0
 * sets choseAllcs.canChose back to true, after the tween time.
 */
using UnityEngine;
using DG.Tweening;

public class ChoseGame : MonoBehaviour {

    public int pcIndex;
    public ChoseAll choseAllcs;

    private Vector3[] pos;
    private Vector3[] scale;
    public MeshRenderer[] gameTipPic=new MeshRenderer[3];

    public MeshRenderer gameNameRender;
    public Texture2D[] gameNameTex;

    /// <summary>
    /// Tween length in seconds. It is also the delay before the pcIndex 0 instance reopens input.
    /// </summary>
    private float changeTime=0.35f;
	// Use this for initialization
	void Awake () {
        // The slot arrays take their size from gameTipPic, while the rotations below index exactly
        // three pictures and three slots.
        pos = new Vector3[gameTipPic.Length];
        scale = new Vector3[gameTipPic.Length];
        for (int i = 0; i < gameTipPic.Length;i++ )
        {
            pos[i] = gameTipPic[i].transform.position;
            scale[i] = gameTipPic[i].transform.localScale;
        }
	}
	
    void Start()
    {
    }

    public void SetTex(int index,Texture2D tex)
    {
        gameTipPic[index].material.mainTexture = tex;
    }

    public void ChangeScaleAndPos()
    {
        // showIndex 0: picture i moves to slot i+1, and picture 2 wraps to slot 0.
        if (choseAllcs.showIndex == 0)
        {
            gameTipPic[0].transform.DOMove(pos[1], changeTime, false).SetEase(Ease.InCubic);
            gameTipPic[1].transform.DOMove(pos[2], changeTime, false).SetEase(Ease.InCubic);
            gameTipPic[2].transform.DOMove(pos[0], changeTime, false).SetEase(Ease.InCubic);
            
            gameTipPic[0].transform.DOScale(scale[1], changeTime).SetEase(Ease.InCubic);
            gameTipPic[1].transform.DOScale(scale[2], changeTime).SetEase(Ease.InCubic);
            gameTipPic[2].transform.DOScale(scale[0], changeTime).SetEase(Ease.InCubic);
        }
        else if (choseAllcs.showIndex == 1)
        {
            // showIndex 1: every picture returns to its own starting slot.
            gameTipPic[0].transform.DOMove(pos[0], changeTime, false).SetEase(Ease.InCubic);
            gameTipPic[1].transform.DOMove(pos[1], changeTime, false).SetEase(Ease.InCubic);
            gameTipPic[2].transform.DOMove(pos[2], changeTime, false).SetEase(Ease.InCubic);

            gameTipPic[0].transform.DOScale(scale[0], changeTime).SetEase(Ease.InCubic);
            gameTipPic[1].transform.DOScale(scale[1], changeTime).SetEase(Ease.InCubic);
            gameTipPic[2].transform.DOScale(scale[2], changeTime).SetEase(Ease.InCubic);
        }
        else if (choseAllcs.showIndex == 2)
        {
            // showIndex 2: picture i moves to slot i-1, and picture 0 wraps to slot 2.
            gameTipPic[0].transform.DOMove(pos[2], changeTime, false).SetEase(Ease.InCubic);
            gameTipPic[1].transform.DOMove(pos[0], changeTime, false).SetEase(Ease.InCubic);
            gameTipPic[2].transform.DOMove(pos[1], changeTime, false).SetEase(Ease.InCubic);

            gameTipPic[0].transform.DOScale(scale[2], changeTime).SetEase(Ease.InCubic);
            gameTipPic[1].transform.DOScale(scale[0], changeTime).SetEase(Ease.InCubic);
            gameTipPic[2].transform.DOScale(scale[1], changeTime).SetEase(Ease.InCubic);
        }

        // The picture indexed by showIndex is always the one moved into slot 1. For example,
        // showIndex 0 moves picture 0 to slot 1, and showIndex 2 moves picture 2 there.
        SetTex(choseAllcs.showIndex, choseAllcs.gameTex[choseAllcs.gameIndex]);
        // gameNameTex needs an entry for every gameIndex value, which ranges over gameTex.
        gameNameRender.material.mainTexture = gameNameTex[choseAllcs.gameIndex];

        if (pcIndex == 0)
        {
            StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
            {
                choseAllcs.canChose = true;
            }, changeTime));
        }
    }
}
