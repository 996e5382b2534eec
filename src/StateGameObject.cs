/*
 * Exposes to other components the GameObject held by a state manager chosen by name in the
 * inspector. stateManagerName is resolved to a type, that type's public static instance is
 * fetched, and then its public state property is read, with each step cached once found.
 */
using System.Reflection;
using System;
using UnityEngine;

//状态GameObject类
[AddComponentMenu("System/State Game Object")]
public class StateGameObject : MonoBehaviour
{
    //状态机类名
    public string stateManagerName;

    Type _stateManagerType = null;
    Type stateManagerType
    {
        get
        {
            if (_stateManagerType == null)
            {
                _stateManagerType = Type.GetType(stateManagerName);
            }
            return _stateManagerType;
        }
    }  //通过反射机制获得状态机类类型

    object _stateManager = null;
    object stateManager
    {
        get
        {
            if (stateManagerType == null)
            {
                return null;
            }

            if (_stateManager == null)
            {
                BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
                _stateManager = stateManagerType.GetProperty("instance", flags).GetValue(null, null);

            }
            return _stateManager;
        }
    }  //通过反射机制获得状态机实例

    PropertyInfo _stateInfo = null;
    PropertyInfo stateInfo
    {
        get
        {
            if (stateManagerType == null)
            {
                return null;
            }

            if (_stateInfo == null)
            {
                // This must match the public instance property named state that StateManager<T>
                // declares.
                _stateInfo = stateManagerType.GetProperty("state");
            }
            return _stateInfo;
        }
    }  //通过状态机实例获得对应的GameObject状态

    GameObject _state = null;
    public GameObject state
    {
        get
        {
            if (stateManager == null || stateInfo == null)
            {
                return null;
            }

            // Unity's overloaded == treats a destroyed GameObject as null, so after the cached
            // state is destroyed the next read fetches the manager's current one; until then, a
            // newly assigned state is not seen.
            if (_state == null)
            {
                _state = stateInfo.GetValue(stateManager, null) as GameObject;
            }
            return _state;
        }
    }  //设定传入的GameObject为状态GameObject

    public Transform stateTransform
    {
        get
        {
            return state == null ? null : state.transform;
        }
    }
}
