/*
 * Lets the player turn a preview model by dragging and resize its target with a two-finger pinch.
 * OnPress clears momentum, stops any spring on the target and fixes a drag plane through the
 * touched point. OnDrag then raycasts each touch onto that plane and turns this object around the
 * target by a fixed step per event. When restrictWithinPanel is set, drags also move the target,
 * and ConstrainToBounds keeps it inside the clipping panel found by FindPanel, either at once or
 * with a spring on release. LateUpdate handles the pinch and keeps springs off while pressed.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Player Rotate")]
public class UIPlayerRotate : IgnoreTimeScale
{
    public enum DragEffect
    {
        /// <summary>
        /// Drag operation should stop immediately when the finger is lifted.
        /// </summary>
        None,

        /// <summary>
        /// Drag operation should continue for a bit after the finger is lifted.
        /// </summary>
        Momentum,

        /// <summary>
        /// Built-in spring operation should be applied when the finger is lifted.
        /// </summary>
        MomentumAndSpring,
    }

    public UnityEngine.GameObject[] UIPlayerRotateObject;
    public UnityEngine.Transform target;

    /// <summary>
    /// Whether dragging will be restricted by the panel's bounds.
    /// </summary>
    public bool restrictWithinPanel = false;

    /// <summary>
    /// Degrees turned per drag event; OnDrag always sets it to 12.
    /// </summary>
    float horizontalSpeed;

    /// <summary>
    /// Vector X, Y, Z components can be used to zero out axis values.
    /// </summary>
    public Vector3 scale = Vector3.one;

    /// <summary>
    /// What effect will be triggered when the object is released.
    /// </summary>
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    /// <summary>
    /// How much momentum gets applied when the press is released after dragging.
    /// </summary>
    public float momentumAmount = 35f;

    Plane mPlane;
    Vector3 mLastPos;
    UIPanel mPanel;
    /// <summary>
    /// Set by OnPress; LateUpdate reads it to keep the target's spring off during a press.
    /// </summary>
    bool mPressed = false;
    /// <summary>
    /// Target bounds in the panel's space, taken on press and shifted along with every move so
    /// constraint checks do not need to recompute them.
    /// </summary>
    Bounds mBounds;

    float curDistance = 0f;
    float lastDistance = 0f;
    Vector3 mMomentum = Vector3.zero;

    /// <summary>
    /// Uniform scale that the pinch applies to the target, kept between scaleMin and scaleMax.
    /// </summary>
    float scaleGo = 1f;
    float scaleMax = 1.2f;
    float scaleMin = 0.8f;

    UIPlayerRotateData data = new UIPlayerRotateData();

    /// <summary>
    /// Tracks whether the next two-finger frame is the first of a pinch, a frame that only records
    /// the starting distance.
    /// </summary>
    class UIPlayerRotateData
    {
        public bool isFirstTouch = true;
    }

    /// <summary>
    /// Find the panel responsible for this object.
    /// </summary>

    void FindPanel ()
    {
        // If no panel is found, restriction is switched off, so later presses skip the bounds
        // work.
        mPanel = (target != null) ? UIPanel.Find(target.transform) : null;

        if (mPanel == null)
        {
            restrictWithinPanel = false;
        }
    }

    void OnPress(bool pressed)
    {
        if (target != null)
        {
            mPressed = pressed;

            if (pressed)
            {
                if (restrictWithinPanel && mPanel == null)
                {
                    FindPanel();
                }

                if (restrictWithinPanel)
                {
                    // Bounds are taken once per press and then moved in step with each drag
                    // offset.
                    mBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanel.transform, target);
                }

                // Remove all momentum on press
                mMomentum = Vector3.zero;

                // Disable the spring movement
                SpringPosition sp = target.GetComponent<SpringPosition>();
                if (sp != null) sp.enabled = false;

                // The plane faces the panel's or camera's back direction and passes through the
                // touched point, and later drags are measured on it.
                mLastPos = UICamera.lastHit.point;

                Transform trans = UICamera.currentCamera.transform;
                mPlane = new Plane((mPanel != null ? mPanel.cachedTransform.rotation : trans.rotation) * Vector3.back, mLastPos);
            }
            else if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring)
            {
                // On release in spring mode, the target is eased back inside the panel instead of
                // snapped.
                ConstrainToBounds(false);
            }
        }
    }

    /// <summary>
    /// Drag the object along the plane.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (target != null)
        {
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
            float dist = 0f;

            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                // The offset is turned into target space, masked by scale and turned back, so a 0
                // in scale removes motion along that local axis.
                if (offset.x != 0f || offset.y != 0f)
                {
                    offset = target.InverseTransformDirection(offset);
                    offset.Scale(scale);
                    offset = target.TransformDirection(offset);
                }

                // Only the sign of the horizontal offset matters: a positive x turns about -up,
                // and anything else, including zero, turns about up, always by 12 degrees.
                if (offset.x > 0f)
                {
                    horizontalSpeed = 12f;
                    this.transform.RotateAround(target.position, -Vector3.up, horizontalSpeed);
                }
                else
                {
                    horizontalSpeed = 12f;
                    this.transform.RotateAround(target.position, Vector3.up, horizontalSpeed);
                }

                // Adjust the momentum
                mMomentum = Vector3.Lerp(mMomentum, offset * (realTimeDelta * momentumAmount), 0.5f);

                // Keep track of the bounds
                if (restrictWithinPanel)
                {
                    Vector3 before = target.localPosition;

                    // The target itself moves only while restriction is on, and the bounds centre
                    // follows by the same local change.
                    target.position += offset;

                    mBounds.center = mBounds.center + (target.localPosition - before);

                    // Outside spring mode the target is pushed back at once, and momentum is
                    // cleared whenever that happens.
                    if (dragEffect != DragEffect.MomentumAndSpring && ConstrainToBounds(true))
                    {
                        mMomentum = Vector3.zero;
                    }
                }
            }
        }
    }

    Vector3 CalculateConstrainOffset()
    {
        // clipRange holds the clip centre in x and y and its size in z and w, so half of z and w
        // gives the edges of the rect.
        Vector4 clip = mPanel.clipRange;
        float hw = clip.z * 0.5f;
        float hh = clip.w * 0.5f;

        Vector2 min = new Vector2(mBounds.min.x, mBounds.min.y);
        Vector2 max = new Vector2(mBounds.max.x, mBounds.max.y);

        Vector2 minRect = new Vector2(clip.x - hw, clip.y - hh);
        Vector2 maxRect = new Vector2(clip.x + hw, clip.y + hh);
        return NGUIMath.ConstrainRect(min, max, minRect, maxRect);
    }

    /// <summary>
    /// Constrain the current target position to be within panel bounds.
    /// </summary>

    bool ConstrainToBounds(bool immediate)
    {
        // Nothing is constrained unless a panel was found, restriction is on and the panel clips;
        // the return value tells callers whether a correction was applied.
        if (mPanel != null && restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
        {
            Vector3 offset = CalculateConstrainOffset();

            if (offset.magnitude > 0f)
            {
                if (immediate)
                {
                    target.localPosition += offset;
                    mBounds.center += offset;
                }
                else
                {
                    // Springs toward the corrected position with strength 13, in local space and
                    // unaffected by time scale.
                    SpringPosition sp = SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f);
                    sp.ignoreTimeScale = true;
                    sp.worldSpace = false;
                }
                return true;
            }
        }
        return false;
    }

    void LateUpdate()
    {
        // A pinch needs at least two touches, with one of the first two moving.
        if (Input.touchCount > 1 &&
            (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
        {
            if (data.isFirstTouch)
            {
                // The first frame only records the distance, so scaling starts on the next frame
                // without a jump.
                lastDistance = curDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                data.isFirstTouch = false;
            }
            else
            {
                curDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                // Each frame scales by 1 plus the change in finger distance divided by 300:
                // spreading from 200 to 230 pixels multiplies by 1.1, so 1.0 becomes 1.1, and the
                // result is clamped to 0.8–1.2.
                scaleGo *= (1 + (curDistance - lastDistance) / 300);
                if (scaleGo < scaleMin)
                {
                    scaleGo = scaleMin;
                }
                else if (scaleGo > scaleMax)
                {
                    scaleGo = scaleMax;
                }
                lastDistance = curDistance;
                target.transform.localScale = new Vector3(scaleGo, scaleGo, scaleGo);
            }
        }
        else
        {
            // Any frame without a moving pinch resets the pinch state, so the next pinch starts
            // fresh.
            data.isFirstTouch = true;
            lastDistance = curDistance = 0f;

            if (mPressed)
            {
                SpringPosition sp = target.GetComponent<SpringPosition>();
                if (sp != null) sp.enabled = false;
            }
            else
            {
                if (dragEffect != DragEffect.None && target != null)
                {
                    // With momentum left after release, the panel is looked up if it is missing;
                    // no movement is applied here.
                    if (mMomentum.magnitude > 0.005f)
                    {
                        if (mPanel == null) FindPanel();
                    }
                }
            }
        }
    }
}
