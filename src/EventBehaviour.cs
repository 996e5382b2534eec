using UnityEngine;

/// <summary>
/// 事件行为
/// </summary>
public abstract partial class EventBehaviour : MonoBehaviour
{
}
