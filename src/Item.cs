/*
 * Runs a pickup that sits on one side of the court, takes a random effect each time it appears,
 * and announces that effect through MessageManager when a box touches it during play. Each spawn
 * calls RandStyle and then RandPos, and RandPos starts ChangePos, which waits myStayTime and calls
 * RandPos again, so the item keeps hopping until a box hits it. On a hit the message is sent, the
 * pending hop is stopped, and a new style and place are rolled at once. When the game state turns
 * to over, Update returns the object to ObjectPool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Item:MonoBehaviour
{
    /// <summary>
    /// Picks the vertical half in RandPos: any value above 0 means the upper half, otherwise the
    /// lower half. PlayerBloodAll sets it to 0 and 1 for the two items of a side.
    /// </summary>
    public int leftRight;//左边还是右边
    public ItemStyle myStyle;
    public Texture2D[] texs;
    /// <summary>
    /// Sets the court side in RandPos (0 makes x negative) and is appended to the AddBlood and
    /// Protect message names, so only the matching side's PlayerBloodAll reacts.
    /// </summary>
    public int pcIndex;	//用于加血量--得分0是左边,1是右边
    public MeshRenderer myRender;
    int pauseTime = 0;
    float myStayTime = 5;
    int addBloodValue = 0;
    int reduceBloodValue = 0;
    int boxSpeedUpMulti;
    GameState gameStateTmp;
    public enum ItemStyle
    {
        PlayerPalsy,//按键不能动
        PowerBall, //大力球
        Bomb,	//炸弹
        BoxSpeedUp,//加速
        PlayerFrozen,//按键无效
        AddBlood,//发生时就血量增加
        Protect,//得分不会减血
        BoxDivide,//分裂
    }
    void OnEnable()
    {
        RandStyle();//随机种类
        myStayTime = UnityEngine.Random.Range(5.2f,6.5f);
        RandPos();
    }
    void OnTriggerEnter(Collider other) {
        if (GameManager.gameState != GameState.playing) {
            return;
        }
        if (other.tag.Contains("Box")) {
            BoxMove otherBoxMove = other.GetComponent<BoxMove>();
            switch (myStyle) {
                case ItemStyle.PlayerPalsy: {
                        // These four styles are refused while the box already carries any of the
                        // four timed effects, so those effects never stack; a refused item returns
                        // before the sound and keeps its place.
                        if (otherBoxMove.isPalsy||otherBoxMove.isFrozen||otherBoxMove.isPowerBall||otherBoxMove.isSpeedUp) {
                            return;
                        }
                        pauseTime = 20;
                        MessageManager.instance.SendMessage("PlayerPalsy",pauseTime);
                    }
                    break;
                case ItemStyle.PowerBall: {
                        if (otherBoxMove.isPalsy || otherBoxMove.isFrozen || otherBoxMove.isPowerBall || otherBoxMove.isSpeedUp) {
                            return;
                        }
                        boxSpeedUpMulti = 10;
                        MessageManager.instance.SendMessage("PowerBall",boxSpeedUpMulti);
                    } break;
                case ItemStyle.Bomb: {
                        MessageManager.instance.SendMessage("Bomb",reduceBloodValue);
                    } break;
                case ItemStyle.BoxSpeedUp: {
                        if (otherBoxMove.isPalsy || otherBoxMove.isFrozen || otherBoxMove.isPowerBall || otherBoxMove.isSpeedUp) {
                            return;
                        }
                        boxSpeedUpMulti = 20;
                        MessageManager.instance.SendMessage("BoxSpeedUp",boxSpeedUpMulti);
                    } break;
                case ItemStyle.PlayerFrozen: {
                        if (otherBoxMove.isPalsy || otherBoxMove.isFrozen || otherBoxMove.isPowerBall || otherBoxMove.isSpeedUp) {
                            return;
                        }
                        pauseTime = 20;
                        MessageManager.instance.SendMessage("PlayerFrozen");
                    } break;
                case ItemStyle.AddBlood: {
                        addBloodValue = 100;
                        // Sends 100; PlayerBloodAll scales it by 0.1, so the side gains 10 blood.
                        MessageManager.instance.SendMessage("AddBlood"+pcIndex,addBloodValue);
                    } break;
                case ItemStyle.Protect: {
                        MessageManager.instance.SendMessage("Protect"+pcIndex);
                    } break;
                case ItemStyle.BoxDivide:{
                        MessageManager.instance.SendMessage("BoxDivide");
                    } break;
            }
            DRAVALIX_SoundManage.PlaySoundInstance("Sound_HitItem",0,GameManager.soundValueF);
            // The pending move is stopped only for a used item, so it jumps at once and does not
            // jump a second time when the old timer runs out; a refused item keeps its timer.
            StopCoroutine("ChangePos");
            RandStyle();
            RandPos();
        }
    }
    void RandPos() {
        // x lies 1.95 to 5.01 from the centre line and y keeps a 0.1 gap around zero, so the item
        // never sits on either middle line.
        float xx = UnityEngine.Random.Range(1.95f,5.01f);
        if (pcIndex == 0) {
            xx = -xx;
        }
        float yy = 0;
        if (leftRight>0) {
            yy = UnityEngine.Random.Range(0.1f,4.2f);	//分左右的话就为
        }
        else {
            yy = UnityEngine.Random.Range(-4.2f,-0.1f);
        }
        float zz = 0;
        transform.position = new Vector3(xx,yy,zz);
        StartCoroutine("ChangePos");
    }
    void RandStyle() {//随机种类
        // Integer Range excludes its upper bound, so only 0 to 5, PlayerPalsy through AddBlood,
        // are drawn; texs is indexed by that value and needs at least six entries when it is not
        // empty.
        int tmpIndex = UnityEngine.Random.Range(0,6);
        myStyle = (ItemStyle)tmpIndex;
        if (texs.Length > 0) {
            myRender.material.mainTexture = texs[(int)myStyle];
        }
    }
    IEnumerator ChangePos() {
        yield return new WaitForSeconds(myStayTime);
        RandPos();
    }
    void OnDiable() {
        StopAllCoroutines();
    }
    void Update() {
        // Acts only when the state changes, so the pool push happens once per switch to over.
        if (gameStateTmp != GameManager.gameState) {
            gameStateTmp = GameManager.gameState;
            if (GameManager.gameState == GameState.over) {
                ObjectPool.PushObjectToPool(gameObject);
            }
        }
    }
}
