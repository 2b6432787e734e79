/*
 * Keeps inactive copies of one prefab under a holder GameObject that is a child of ObjectPool's
 * root. The holder is renamed to the prefab name plus the number of stored copies. Adding strips
 * "(Clone)", reparents and deactivates the object. Taking removes the oldest entry, or
 * instantiates a new copy when the pool is empty, and detaches it from the holder. RecoverPool
 * adds or destroys copies until the stored count equals Count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SingleObjectPool {
    public GameObject Object;//什么名称的物件
    public int Count;//数量是多少
    private List<GameObject> Pool;
    private GameObject PoolObj;//建立什么的子节点
    public SingleObjectPool(GameObject obj, int count)
    {
        Object = obj;
        Count = count;
        Pool = new List<GameObject>();
        PoolObj = new GameObject();
        // ObjectPool.Inst and its RootBufferPool must already exist before this constructor runs.
        PoolObj.transform.parent = ObjectPool.Inst.RootBufferPool.transform;
        ResetPoolName();
    }
    /// <summary>
    /// 重命名根节点
    /// </summary>
    private void ResetPoolName()
    {
        PoolObj.name = Object.name + "_" + Pool.Count;//创建根节点
    }
    //添加到池中
    public void AddObjectToList(GameObject Obj)
    {
        // Adding an object that is already stored only logs a warning and changes nothing.
        if (Pool.Contains(Obj))
        {
            Debug.LogWarning("Has Been Contanins " + Obj.name + " In Pool");
            return;
        }
        Obj.name = Obj.name.Replace("(Clone)", string.Empty);
        Obj.transform.parent = PoolObj.transform;
        Pool.Add(Obj);
        Obj.SetActive(false);
        ResetPoolName();
    }
    //从池中移除
    public GameObject GetObjectFromList()
    {
        GameObject deleteObj=null;
        if (Pool.Count == 0)
        {
            deleteObj = GameObject.Instantiate(Object);
        }
        else
        {
            // Takes from the front of the list, so objects come out in the order they were added.
            deleteObj = Pool[0];
            Pool.RemoveAt(0);
        }
        deleteObj.name = deleteObj.name.Replace("(Clone)", string.Empty);
        deleteObj.transform.parent = null;
        ResetPoolName();
        return deleteObj;
    }
    /// <summary>
    /// 还原池，如果有缺少则会补充
    /// </summary>
    public void RecoverPool()
    {
        // Count is set only by the constructor, so this loop brings the pool back to its first
        // size.
        while (Count != Pool.Count)
        {
            if (Count > Pool.Count)
            {
                GameObject duplicate = GameObject.Instantiate(Object);
                AddObjectToList(duplicate);
            }
            else
            {
                GameObject duplicate = GetObjectFromList();
                GameObject.DestroyObject(duplicate);
            }
        }
    }

}
