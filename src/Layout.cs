/*
 * On every Update, including in the editor, scales the object uniformly so a layout built at the
 * configured reference resolution fits the screen. It also rewrites the UIAnchor's relative offset
 * so pixel offsets from the edge scale the same way.
 */
using UnityEngine;
using System;

[AddComponentMenu("UI/Layout")]
[RequireComponent(typeof(UIAnchor))]
[ExecuteInEditMode]
public class Layout : MonoBehaviour
{
    /// <summary>
    /// The setter writes localScale only when the value changes.
    /// </summary>
    private float zoom { get { return _zoom; } set { if (_zoom != value) { transform.localScale = Vector3.one * value; _zoom = value; } } }
    private UIAnchor anchor { get { if (_anchor == null) { _anchor = GetComponent<UIAnchor>(); } return _anchor; } }

    private float _zoom;
    private UIAnchor _anchor;

    public Vector2 relativeOffset;
    public Vector2 size;

    private void Update()
    {
        // Uses the smaller axis ratio: a 1280x720 reference on a 2560x720 screen gives min(2, 1) =
        // 1.
        zoom = Mathf.Min(Screen.width/Singleton<Config>.instance.layoutUIRelativeResolution.x, Screen.height/Singleton<Config>.instance.layoutUIRelativeResolution.y);
        anchor.relativeOffset.x = RelativeOffset(relativeOffset.x, size.x, Singleton<Config>.instance.layoutUIRelativeResolution.x, Screen.width);
        anchor.relativeOffset.y = RelativeOffset(relativeOffset.y, size.y, Singleton<Config>.instance.layoutUIRelativeResolution.y, Screen.height);
    }

    private float RelativeOffset(float relativeOffset, float size, float relativeResolution, float screenSize)
    {
        int sign = Math.Sign(relativeOffset);
        float offset = Mathf.Abs(relativeOffset);
        float scale = screenSize / relativeResolution;
        // Converts a pixel offset to a screen fraction, adding half the size gap between axis
        // scale and zoom. For a -100 offset and size 200 at 1280 reference on 2560 width with zoom
        // 1: -(100*2 + 200*1*0.5)/2560, about -0.117.
        return sign * (offset * scale + size * (scale - zoom) * 0.5f) / screenSize;
    }
}
