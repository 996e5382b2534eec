/*
 * Keeps one component per T: the first to run Awake registers itself and survives scene loads,
 * while any later copy destroys its whole GameObject at once.
 */
using UnityEngine;

//泛型单件GameObject类
public abstract class SingletonBehaviour<T> : EventBehaviour where T : SingletonBehaviour<T>
{
    static T _instance = null;

    public static T instance
    {
        get
        {
            return _instance;
        }
    }

    protected SingletonBehaviour()
    {
    }

    //默认只能有一个实例，销毁新实例，保留旧实例
    //设为MonoBehaviour单件可将它说明为场景切换不消失
    private void Awake()
    {
        if (_instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        _instance = (T)this;
        DontDestroyOnLoad(gameObject);
    }
}
