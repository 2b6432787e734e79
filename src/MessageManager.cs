/*
 * Provides a frame-delayed message board. Senders add named messages stamped with the current
 * frame count, and readers poll by name afterwards. Update runs once per frame on the single
 * instance: it removes every message not stamped with the current count, then advances the count.
 * So each message can be read for one frame count after the one it was sent in. Reading does not
 * consume a message, so several readers can see the same one.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 消息讯息通知
/// </summary>
public class MessageManager : MonoBehaviour
{
    public  static MessageManager instance;            // 实例
    
    private struct msgStruct
    {
        public string       mName;                  // 名称
        public int          mFrame;                 // 帧数
        public GameObject   mObj;                   // 发送者
        public int          iValue;                 // 发送数值
    }

    /// <summary>
    /// Compared with each message's mFrame to decide both when it becomes visible and when it
    /// expires.
    /// </summary>
    private int                   iFrames;          // 帧数
    private ArrayList             msgList = new ArrayList();

    /// <summary>
    /// 发送讯息（不带数据）
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="go"></param>
    public void SendMessage(string msg, GameObject go = null)
    {
        msgStruct msg_ = new msgStruct();
        msg_.mName  = msg;
        msg_.mFrame = iFrames;
        msg_.mObj   = go;
        // Messages sent without a value carry 1.
        msg_.iValue = 1;
        // The lock guards the list against calls from other threads while Update prunes it.
        lock (msgList)
        {
            msgList.Add(msg_);
        }
    }

    /// <summary>
    /// 发送讯息（带一个game object）
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="go"></param>
    /// <param name="iValue"></param>
    public void SendMessage(string msg, GameObject go, int iValue)
    {
        msgStruct msg_ = new msgStruct();
        msg_.mName  = msg;
        msg_.mFrame = iFrames;
        msg_.mObj   = go;
        msg_.iValue = iValue;
        lock (msgList)
        {
            msgList.Add(msg_);
        }
    }

    /// <summary>
    /// 发送讯息（带数值）
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="iValue"></param>
    public void SendMessage(string msg, int       iValue)
    {
        msgStruct msg_ = new msgStruct();
        msg_.mName  = msg;
        msg_.mFrame = iFrames;
        msg_.mObj   = null;
        msg_.iValue = iValue;
        lock (msgList)
        {
            msgList.Add(msg_);
        }
    }

    /// <summary>
    /// 等待讯息
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="dst"></param>
    /// <returns></returns>
    public bool WaitMessage(string msg, GameObject dst)
    {
        lock (msgList)
        {
            for (int i = 0; i < msgList.Count; i++)
            {
                msgStruct msg_ = (msgStruct)msgList[i];
                // mFrame != iFrames hides messages sent during the current count. A null dst
                // matches any sender; otherwise only messages sent with that object match.
                if (msg_.mName == msg && msg_.mFrame != iFrames)
                {
                    if (dst == null || msg_.mObj == dst)
                    {
                        return true;
                    }
                }
            }    
        }
        return false;
    }

    public bool WaitMessage(string msg, GameObject dst, out int iValue)
    {
        lock (msgList)
        {
            for (int i = 0; i < msgList.Count; i++)
            {
                msgStruct msg_ = (msgStruct)msgList[i];
                if (msg_.mName == msg && msg_.mFrame != iFrames )
                {
                    if (dst == null || msg_.mObj == dst)
                    {
                        iValue = msg_.iValue;
                        return true;
                    }
                }
            }    
        }

        // -1 signals that no message matched.
        iValue = -1;

        return false;
    }

    public bool WaitMessage(string msg)
    {
        return WaitMessage(msg, null);
    }

    public bool WaitMessage(string msg, out int iValue)
    {
        lock (msgList)
        {
            for (int i = 0; i < msgList.Count; i++)
            {
                msgStruct msg_ = (msgStruct)msgList[i];
                // Unlike the dst overloads, this one matches only messages sent without an object.
                if (msg_.mName == msg && msg_.mFrame != iFrames && msg_.mObj == null)
                {
                    iValue = msg_.iValue;
                    return true;
                }
            }    
        }

        iValue = -1;

        return false;
    }


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A later copy destroys its own GameObject, so the first instance stays.
            Object.Destroy(gameObject);
        }

        iFrames = 0;
    }

    void Update()
    {
        lock (msgList)
        {
            for (int i = 0; i < msgList.Count; i++)
            {
                msgStruct msg_ = (msgStruct)msgList[i];
                // Trace: a message sent while iFrames is 5 survives this pass and becomes readable
                // once the count is 6. The next pass removes it. i-- keeps the loop on the element
                // that shifted into the removed slot.
                if (msg_.mFrame != iFrames)
                {
                    msgList.RemoveAt(i);
                    i--;
                }
            }
            iFrames++;
        }
    }
}
