/*
 * Scrolls a song title that is wider than its 131.1-unit box by resetting a TweenPosition every
 * frame to sweep from one side to the other, and stops the tween when the title fits. Example: a
 * 200-unit title sweeps from x 165.55 to -165.55 over (|165.55 - 200| + 131.1) / 40 ≈ 4.1 s.
 */
using UnityEngine;

/// <summary>
/// 歌曲名循环播放的文本框
/// </summary>
public class SongNameAdapt : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        adpt();        
    }
    void adpt()
    {
        Bounds theBoundsOfChildren = NGUIMath.CalculateRelativeWidgetBounds(transform.parent, transform, true);
        float sizeX = 131.1f;
        TweenPosition springPosition = GetComponent<TweenPosition>();
        if (springPosition != null)
        {
            // Titles that fit, or are within float tolerance of the box width, disable the tween
            // instead of scrolling.
            if (!Mathf.Approximately(theBoundsOfChildren.size.x, sizeX) && theBoundsOfChildren.size.x > sizeX)
            {
                springPosition.from = new Vector3((sizeX + theBoundsOfChildren.size.x) / 2, springPosition.from.y, springPosition.from.z);
                springPosition.to = new Vector3(-(sizeX + theBoundsOfChildren.size.x) / 2, springPosition.to.y, springPosition.to.z);

                springPosition.duration = Mathf.Abs(Mathf.Abs(springPosition.from.x - theBoundsOfChildren.size.x) + sizeX) / 40;
                springPosition.enabled = true;
                theBoundsOfChildren = NGUIMath.CalculateRelativeWidgetBounds(transform.parent, transform, true);
            }
            else
            {
                springPosition.enabled = false;
            }
        }
    }  
}
