using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Preloads clones of every prefab under Resources/AllPrefab into per-name pools, parented under
/// one root object.
/// </summary>
public class ObjectPool : MonoBehaviour {
	private static readonly object thisLock = new object();
	private static ObjectPool inst = null;
	/// <summary>
	/// Found lazily on first access, so calls made before any ObjectPool exists in the scene get
	/// null and fail.
	/// </summary>
	public static ObjectPool Inst
	{
		get	{
			lock(thisLock) {
				if(null == inst) {
					inst = (ObjectPool)FindObjectOfType(typeof(ObjectPool));
				}
				return inst;
			}
		}
	}
	/*
	 * @brief AwakeTime:awake-->onAwake-->onLoadLevel-->onEnable-->Start 
	 */
    public PrefabSetting[] PrefabSetting;//要设置预存的物件名称
	[HideInInspector]
    public GameObject RootBufferPool;//Pool的根节点
	//************************Editor Set*************************
	//Editor Setting Attribute
    private string PrefabPath = "AllPrefab";//Prefab Path
    private readonly string RootPoolName = "[RootBufferPool]";//Root Pool Name
	//************************Editor Set*************************
    private static Dictionary<string, SingleObjectPool> Pool;//单个Pool的集合
    void Start () {}
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Pools are built in Awake so they are ready before other scripts' Start methods pull from
        // them.
        InitPool();
    }
	
	void Update () {
	}
	/// <summary>
	/// Init required to open this pool
	/// </summary>
    public void InitPool()
    {
        // The root must exist before LoadPrefab, because each new SingleObjectPool parents itself
        // under it through Inst.
        RootBufferPool = GetPoolObj();
        Pool = new Dictionary<string, SingleObjectPool>();
        LoadPrefab();
    }
	/// <summary>
	/// Get the root node of the object,
	/// </summary>
	/// <returns>The object pool object.</returns>
    private GameObject GetPoolObj()
    {
        // Reuses an existing root of the same name instead of creating a second one.
        GameObject Obj = GameObject.Find(RootPoolName);
        if (Obj == null)
        {
            Obj = new GameObject();
            Obj.name = RootPoolName;
        }
        return Obj;
    }
	/// <summary>
	/// Load Pool of objects in Prefab, Prefab load from specific directory.
	/// </summary>
    private void LoadPrefab()
    {
        GameObject[] prefab = Resources.LoadAll<GameObject>(PrefabPath);
        foreach (GameObject Obj in prefab)
        {
            int count = GetPrefabCount(Obj.name);
            AddObjectInPool(Obj,count);
        }
    }
	/// <summary>
	/// To Get each stored in Pool of an object's required number
	/// </summary>
	/// <returns>The prefab count.</returns>
	/// <param name="ObjName">Object name.</param>
    private int GetPrefabCount(string ObjName)
    {
        // The default is 2 copies when no PrefabSetting matches; if several entries match, the
        // last one wins.
        int count = 2;
        if (PrefabSetting != null)
        {
            for (int i = 0; i < PrefabSetting.Length; i++)
            {
                if (PrefabSetting[i].PrefabeName == ObjName)
                {
                    count = PrefabSetting[i].Count;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// 增加Pool中物件的数量
    /// </summary>
    /// <param name="obj">物件名称</param>
    /// <param name="count">数量</param>
    private void AddObjectInPool(GameObject obj, int count)
    {
        SingleObjectPool child;
        // Known name: adds count-1 clones plus obj itself. Pushing back with count 1 therefore
        // adds only the returned object.
        if (Pool.ContainsKey(obj.name))
        {
            child = Pool[obj.name];
            for (int i = 0; i < count - 1; i++)
            {
                GameObject duplicate = Instantiate(obj);
                child.AddObjectToList(duplicate);
            }
            child.AddObjectToList(obj);
        }
        else
        {
            // New name: adds count fresh clones. The loaded prefab asset itself is kept only as
            // the template.
            child = new SingleObjectPool(obj, count);
            Pool.Add(obj.name, child);
            for (int i = 0; i < count; i++)
            {
                GameObject duplicate = Instantiate(obj);
                child.AddObjectToList(duplicate);
            }
        }
    }
    /// <summary>
    /// 从Pool中取出物件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private GameObject SubObjectInPool(string name)
    {
        // Returns null, after logging, for a null or unknown name; callers must check for it.
        GameObject Obj = null;
        if (name == null)
        {
            Debug.LogError("ObjectPool Error: Name Is Null");
        }
        else if (!Pool.ContainsKey(name))
        {
            Debug.LogError("Object Pool Hasn't "+name);
        }
        else
        {
            Obj = Pool[name].GetObjectFromList();
        }
        return Obj;
    }
    /// <summary>
    /// 还原池，如果有缺少则会补充
    /// </summary>
    public void RecoverPool()
    {
        // Brings every pool back to its configured Count, creating or destroying objects as
        // needed.
        foreach (string name in Pool.Keys)
        {
            SingleObjectPool child = Pool[name];
            child.RecoverPool();
        }
    }
    //从池中取东西
    public static GameObject PullObjectFromPool(string name)
    {
        return Inst.SubObjectInPool(name);
    }
    //往池中传递东西
    public static void PushObjectToPool(GameObject Obj)
    {
        if (Obj != null)
        {
            // Files the object under its current name, which is why pooled objects have "(Clone)"
            // stripped from their names.
            Inst.AddObjectInPool(Obj, 1);
            Obj.SetActive(false);
        }
    }
}
/// <summary>
/// 设置Pool 中每种物品的数量
/// </summary>
[Serializable]
public class PrefabSetting
{
	[SerializeField]//在Editor Inspecor里改动预设置
	public string PrefabeName;//设置预储物件名称
	[SerializeField]
	public int  Count;//预设置的数量
}
