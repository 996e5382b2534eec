/*
 * Lets keyboard keys move a highlight between box colliders under a panel, and draws a rectangle
 * around the selected one. Update maps W/A/S/D to Move. Move refreshes the candidate list through
 * FindUpper and scores the colliders that lie wholly beyond the current one in that direction, and
 * CheckNext picks the nearest, best-aligned one. If nothing lies that way, Move scores colliders
 * on the opposite side, so the selection wraps around. curBoxCollider is the shared state: Move
 * reads it, CheckNext replaces it, and OnPostRender outlines it every frame with GL lines through
 * GLDrawLine. Start must run first to set the initial collider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One recorded line segment; GLDrawLine stores org and end already divided by the screen size, so
/// on-screen points have x and y in the 0..1 range used by GL.LoadOrtho.
/// </summary>
public class joint//线段
{
    public Vector3 org;//起点
    public Vector3 end;//终点
}

public class DrawBoxLine : MonoBehaviour 
{
	/// <summary>
	/// Segments recorded since the last ClearLines; each GLDrawLine call adds one and then redraws
	/// all of them.
	/// </summary>
	private ArrayList posAL;
	
	private ArrayList temppos;
	
	//line材质
	public Material lineMaterial;

    //画框线的z平面位置
    public float z;
		
	//面板上所有碰撞器集合 父物体上不能有碰撞器
	public GameObject PanelBoxCollider;
		
	//当前所在的碰撞范围
	public BoxCollider curBoxCollider;
		
	public BoxCollider nextBoxCollider;
		
	/// <summary>
	/// Tolerance on the movement-axis distance: CheckNext treats candidates within this much of the
	/// nearest one as tied, then prefers the one with the smallest sideways offset.
	/// </summary>
	public float precision = 0.2f;//精度

    /// <summary>
    /// Colliders on the front layer, rebuilt by FindUpper before every move; only these can become
    /// the selection.
    /// </summary>
    private List<BoxCollider> ListBoxColliders = new List<BoxCollider>();

    //可选择的碰撞范围的位置
    private class BoxColliderPosition
    {
        public BoxCollider boxCollider;
        /// <summary>
        /// Distance along the movement axis; the first pass negates it for LEFT and DOWN so that a
        /// smaller value always means nearer.
        /// </summary>
        public float x;
        /// <summary>
        /// Signed offset between centres on the other axis; CheckNext compares only its absolute
        /// value.
        /// </summary>
        public float y;
        public float z;
    }

    public BoxCollider[] PanelBoxColliders
    {
        get { return PanelBoxCollider.GetComponentsInChildren<BoxCollider>(); }
    }

    //所有可选的碰撞范围的位置
    private Dictionary<int, BoxColliderPosition> BoxColliderPositions = new Dictionary<int, BoxColliderPosition>();

    private Bounds curBounds
    {
        get { return curBoxCollider.bounds; }
    }

    private Bounds nextBounds
    {
        get { return nextBoxCollider.bounds; }
    }

    enum DIRECTION
    {
        LEFT,
        RIGHT,
        UP,
        DOWN
    }

    #region 全局

    /// <summary>
    /// Order matters: the lists must exist and curBoxCollider must be set before any key press,
    /// because Move reads curBoxCollider's bounds straight away.
    /// </summary>
    void Start()
    {
        temppos = new ArrayList();

        posAL = new ArrayList();

        curBoxCollider = PanelBoxCollider.GetComponentInChildren<BoxCollider>();

        FindUpper();
    }

    void Update()
    {
        // The else-if chain lets only one key act per frame, checked in the order A, S, D, W.
        if (Input.GetKeyDown(KeyCode.A))
        {
            ClickLeft();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            ClickDown();
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            ClickRight();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            ClickUp();
        }
    }

    //得到现在处于最上层碰撞范围
    private void FindUpper()
    {
        // ff ends as the smallest front-face z (center.z plus half the depth) among colliders that
        // carry neither UIButton nor UIInput; starting at 100 means the limit stays 100 if no such
        // face is below it.
        float ff = 100f;

        ListBoxColliders.Clear();

        foreach(var box in PanelBoxCollider.GetComponentsInChildren<BoxCollider>())
        {
            if(box.transform.GetComponent<UIButton>() == null && box.transform.GetComponent<UIInput>() == null)
            {
                if (ff > box.bounds.center.z + box.bounds.size.z / 2)
                {
                    ff = box.bounds.center.z + box.bounds.size.z / 2;
                }
            }
        }

        // The second scan keeps every collider, buttons and inputs included, whose front face is
        // at or below ff; e.g. front faces at 0 and -50 give ff = -50, so only colliders at -50 or
        // lower are kept.
        foreach (var box in PanelBoxCollider.GetComponentsInChildren<BoxCollider>())
        {
            if (box.bounds.center.z + box.bounds.size.z / 2 <= ff)
            {
                ListBoxColliders.Add(box);
            }
        }
    }

    #endregion

    #region 点击
    private void ClickLeft()
    {
        Move(DIRECTION.LEFT);
    }

    private void ClickRight()
    {
        Move(DIRECTION.RIGHT);
    }

    private void ClickUp()
    {
        Move(DIRECTION.UP);
    }

    private void ClickDown()
    {
        Move(DIRECTION.DOWN);
    }
    #endregion

    #region 移动
    private void Move(DIRECTION direction)
    {
        int index = 0;
        // FindUpper runs on every move, so colliders that appeared or moved since the last key
        // press are considered.
        FindUpper();

        nextBoxCollider = null;
        BoxColliderPositions.Clear();

        foreach(var BoxCollider in ListBoxColliders)
        {
            Bounds bounds = BoxCollider.bounds;
            switch (direction)
            {
                case DIRECTION.RIGHT:
                    // The first pass accepts only colliders wholly past the current one; for
                    // RIGHT, the box's left edge must lie beyond the current right edge. Example:
                    // current spans x 0..2 and box spans 3..5, giving x = 1 (the gap) and y =
                    // difference of the centres' y.
                    if(bounds.center.x - bounds.size.x / 2 > curBoxCollider.bounds.center.x + curBoxCollider.bounds.size.x / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        bp.x = bounds.center.x - bounds.size.x / 2 - (curBoxCollider.bounds.center.x + curBoxCollider.bounds.size.x / 2);
                        bp.y = bounds.center.y - curBoxCollider.bounds.center.y;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
                case DIRECTION.LEFT:
                    if(bounds.center.x + bounds.size.x / 2 < curBoxCollider.bounds.center.x - curBoxCollider.bounds.size.x / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        // The gap to the left is negated to stay positive: a box right edge at 1
                        // and a current left edge at 2 give x = 1.
                        bp.x = -(bounds.center.x + bounds.size.x / 2 - (curBoxCollider.bounds.center.x - curBoxCollider.bounds.size.x / 2));
                        bp.y = bounds.center.y - curBoxCollider.bounds.center.y;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
                case DIRECTION.UP:
                    if(bounds.center.y - bounds.size.y / 2 > curBoxCollider.bounds.center.y + curBoxCollider.bounds.size.y / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        // For UP and DOWN the axes swap: x holds the vertical gap and y the
                        // horizontal centre offset, so CheckNext needs no per-direction code.
                        bp.x = bounds.center.y - bounds.size.y / 2 - (curBoxCollider.bounds.center.y + curBoxCollider.bounds.size.y / 2);
                        bp.y = bounds.center.x - curBoxCollider.bounds.center.x;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
                case DIRECTION.DOWN:
                    if(bounds.center.y + bounds.size.y / 2 < curBoxCollider.bounds.center.y - curBoxCollider.bounds.size.y / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        bp.x = -(bounds.center.y + bounds.size.y / 2 - (curBoxCollider.bounds.center.y - curBoxCollider.bounds.size.y / 2));
                        bp.y = bounds.center.x - curBoxCollider.bounds.center.x;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
            }
        }

        // A non-empty candidate set lets CheckNext pick one and ends the move; otherwise the
        // search falls through to the wrap-around pass.
        if(BoxColliderPositions.Count > 0)
        {
            CheckNext();
            if (curBoxCollider != null)
            {
                return;
            }
        }

		// The wrap-around pass collects colliders on the opposite side, and their scores come out
		// negative, so CheckNext's smallest x is the farthest one. E.g. moving RIGHT from a box
		// spanning 10..12, boxes whose right edges are at 3 and 8 score -7 and -2, and the one
		// ending at 3 wins.
		foreach(var BoxCollider in ListBoxColliders)
        {   Bounds bounds = BoxCollider.bounds;
            switch (direction)
            {
                case DIRECTION.RIGHT:
                    if(bounds.center.x + bounds.size.x / 2 < curBoxCollider.bounds.center.x - curBoxCollider.bounds.size.x / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        bp.x = (bounds.center.x + bounds.size.x / 2 - (curBoxCollider.bounds.center.x - curBoxCollider.bounds.size.x / 2));
                        bp.y = bounds.center.y - curBoxCollider.bounds.center.y;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
                case DIRECTION.LEFT:
                    // For LEFT it takes colliders whose right edge lies past the current right
                    // edge and scores them by how far past, negated, so the farthest right wins.
                    if(bounds.center.x + bounds.size.x / 2 > curBoxCollider.bounds.center.x + curBoxCollider.bounds.size.x / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        bp.x = -(bounds.center.x + bounds.size.x / 2 - (curBoxCollider.bounds.center.x + curBoxCollider.bounds.size.x / 2));
                        bp.y = bounds.center.y - curBoxCollider.bounds.center.y;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
                case DIRECTION.UP:
                    if(bounds.center.y + bounds.size.y / 2 < curBoxCollider.bounds.center.y - curBoxCollider.bounds.size.y / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        bp.x = (bounds.center.y + bounds.size.y / 2 - (curBoxCollider.bounds.center.y - curBoxCollider.bounds.size.y / 2));
                        bp.y = bounds.center.x - curBoxCollider.bounds.center.x;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
                case DIRECTION.DOWN:
                    if(bounds.center.y - bounds.size.y / 2 > curBoxCollider.bounds.center.y + curBoxCollider.bounds.size.y / 2)
                    {
                        BoxColliderPosition bp = new BoxColliderPosition();
                        bp.boxCollider = BoxCollider;
                        bp.x = -(bounds.center.y - bounds.size.y / 2 - (curBoxCollider.bounds.center.y + curBoxCollider.bounds.size.y / 2));
                        bp.y = bounds.center.x - curBoxCollider.bounds.center.x;
                        BoxColliderPositions[index++] = bp;
                    }
                    break;
            }
        }

        // If this pass also finds nothing, curBoxCollider is left as it was and the key press has
        // no effect.
        if(BoxColliderPositions.Count > 0)
        {
            CheckNext();
            if (curBoxCollider != null)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Chooses from BoxColliderPositions in two steps. First it finds the smallest x and keeps
    /// every candidate whose x is below that minimum plus precision; then, among those, it takes
    /// the smallest |y|. Example with precision 0.2: A(x 1.0, y 0.5), B(1.1, 0.1) and C(1.5, 0)
    /// give a minimum of 1.0, A and B are kept, and B wins; C is left out despite its y of 0.
    /// </summary>
    private BoxCollider CheckNext()
    {
        if (BoxColliderPositions.Count == 0)
        {
            curBoxCollider = BoxColliderPositions[0].boxCollider;
            return curBoxCollider;
        }
        else
        {
            // curBoxCollider is cleared first and assigned the winner at the end.
            curBoxCollider = null;

            List<BoxColliderPosition> list = new List<BoxColliderPosition>();

            BoxColliderPosition temp = new BoxColliderPosition();
            temp = null;

            foreach (var i in BoxColliderPositions.Values)
            {
                if (temp == null)
                {
                    temp = i;
                }
                else
                {
                    if (temp.x > i.x)
                    {
                        temp = i;
                    }
                }
            }

            foreach (var i in BoxColliderPositions.Values)
            {
                if (i.x - precision < temp.x)
                {
                    list.Add(i);
                }
            }

            if (list == null)
            {
                return curBoxCollider;
            }

            // temp starts as the minimum-x candidate, and the strict comparison means a tie on |y|
            // keeps the current pick.
            foreach (var i in list)
            {
                if (Mathf.Abs(temp.y) > Mathf.Abs(i.y))
                {
                    temp = i;
                }
            }

            return curBoxCollider = temp.boxCollider;
        }
    }
#endregion
#region 大容量连线 

    /// <summary>
    /// Takes screen-pixel points and converts them to the 0..1 space set by GL.LoadOrtho; e.g. x
    /// 480 on a 960-wide screen becomes 0.5. It then records the segment and draws every recorded
    /// segment in white between PushMatrix and PopMatrix.
    /// </summary>
    void GLDrawLine(Vector3 beg, Vector3 end)
    {
        GL.PushMatrix();

        GL.LoadOrtho();

        beg.x = beg.x / Screen.width;
        end.x = end.x / Screen.width;

        beg.y = beg.y / Screen.height;
        end.y = end.y / Screen.height;

        joint jointnew = new joint();
        jointnew.org = beg;
        jointnew.end = end;
        posAL.Add(jointnew);

        // Without a material the segment is still recorded, but the matrix is popped and nothing
        // is drawn.
        if (lineMaterial == null)
        {
            GL.PopMatrix();
            return;
        }
        // SetPass must come before GL.Begin so the lines render with this material's first pass.
        lineMaterial.SetPass(0);

        GL.Begin(GL.LINES);
        GL.Color(new Color(1, 1, 1, 1));

        for (int i = 0; i < posAL.Count; i++) 
        {
            joint joint = (joint)posAL[i];
            Vector3 startpos = joint.org;
            Vector3 endpos = joint.end;

            GL.Vertex3(startpos.x, startpos.y, startpos.z);
            GL.Vertex3(endpos.x, endpos.y, endpos.z);
        }
        GL.End();
        GL.Color(new Color(1, 1, 1, 1));

        GL.PopMatrix();
    }

    void ClearLines()
    {
        posAL.Clear();
    }

    // To show the lines in the game window when it is running.
    void OnPostRender()
    {
        // Unity calls this on a script attached to a camera after that camera renders, so the
        // outline is redrawn every frame; nothing is drawn while curBoxCollider is null.
        if (curBoxCollider != null)
        {
            // Clearing first limits the list to this frame's four edges; since each GLDrawLine
            // call redraws the whole list, earlier edges are drawn again by later calls.
            ClearLines();

            Bounds bounds = curBoxCollider.bounds;

            // The corners take x and y from the bounds but z from the z field, so the outline lies
            // on a fixed plane whatever the collider's depth.
            Vector3 vecLeftUp = new Vector3(bounds.center.x - bounds.size.x / 2, bounds.center.y + bounds.size.y / 2, z);
            Vector3 vecRightUp = new Vector3(bounds.center.x + bounds.size.x / 2, bounds.center.y + bounds.size.y / 2, z);

            Vector3 vecLeftDown = new Vector3(bounds.center.x - bounds.size.x / 2, bounds.center.y - bounds.size.y / 2, z);
            Vector3 vecRightDown = new Vector3(bounds.center.x + bounds.size.x / 2, bounds.center.y - bounds.size.y / 2, z);
            Debug.Log(bounds.center.z);

            // WorldToScreenPoint yields pixel coordinates, which GLDrawLine then normalises; the
            // four calls trace the top, right, bottom and left edges in that order.
            GLDrawLine(this.GetComponent<Camera>().WorldToScreenPoint(vecLeftUp), this.GetComponent<Camera>().WorldToScreenPoint(vecRightUp));
            GLDrawLine(this.GetComponent<Camera>().WorldToScreenPoint(vecRightUp), this.GetComponent<Camera>().WorldToScreenPoint(vecRightDown));
            GLDrawLine(this.GetComponent<Camera>().WorldToScreenPoint(vecRightDown), this.GetComponent<Camera>().WorldToScreenPoint(vecLeftDown));
            GLDrawLine(this.GetComponent<Camera>().WorldToScreenPoint(vecLeftDown), this.GetComponent<Camera>().WorldToScreenPoint(vecLeftUp));
        }
    }
#endregion
}
