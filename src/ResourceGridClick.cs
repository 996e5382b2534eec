/*
 * Forwards NGUI clicks on this object as an OnClick message to the nearest UIResourceGrid among
 * its parents. The grid is found lazily and cached, and the click is dropped when none exists.
 */
using UnityEngine;

[AddComponentMenu("UI/Resource Grid/Grid Click")]
public class ResourceGridClick : MonoBehaviour
{
    private UIResourceGrid _resourceGrid;
    /// <summary>
    /// The parent search repeats on every access while no grid has been found.
    /// </summary>
    private UIResourceGrid resourceGrid { get { if (_resourceGrid == null) { _resourceGrid = NGUITools.FindInParents<UIResourceGrid>(gameObject); } return _resourceGrid; } }

    private void OnClick()
    {
        if (resourceGrid == null) return;
        resourceGrid.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
