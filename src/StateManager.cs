/*
 * A Singleton with one settable GameObject slot, state, which StateGameObject reads by name
 * through reflection.
 */
using UnityEngine;

//状态机类
public class StateManager<T> : Singleton<T>, IStateManager where T : new()
{
    private GameObject _state = null;

    public GameObject state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
        }
    }
}
