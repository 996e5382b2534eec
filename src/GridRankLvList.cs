/*
 * Lays out this object's child transforms in a grid of cells, and can fill that grid from a
 * prefab. SetGridSort instantiates the requested number of rows and names each with a running
 * number. It makes several of each row's children drag this transform, then calls Start, which
 * marks the component started and runs Reposition. Reposition places visible children in hierarchy
 * order, or by the number after the underscore in their names when sorted is set. It then
 * refreshes an enclosing UIDraggablePanel's scrollbars. Setting repositionNow asks for one more
 * layout on the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode, AddComponentMenu("NGUI/Interaction/GridGridLobby")]
public class GridRankLvList : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public GridRankLvList.Arrangement arrangement;

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	/// <summary>
	/// Cells per line before wrapping. Zero or less means one unbounded line, because the wrap test
	/// also requires it to be positive.
	/// </summary>
	public int maxPerLine;

	public bool hideInactive = true;

	/// <summary>
	/// Update clears this flag before calling Reposition, so each request lays the grid out once.
	/// </summary>
	public bool repositionNow;

	public bool sorted;

	/// <summary>
	/// False until Start. A Reposition call before then only sets repositionNow, and the layout
	/// happens in an Update after Start.
	/// </summary>
	private bool mStarted;

	private void Start()
	{
		this.mStarted = true;
		this.Reposition();
	}

	private void Update()
	{
		if (this.repositionNow)
		{
			this.repositionNow = false;
			this.Reposition();
		}
	}

	private void SetGridSort(int index)
	{
		for (int i = 0; i < index; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EventRankLv"));
			Transform transform = gameObject.transform;
			transform.parent = base.transform;
			transform.name = "EventRankLv_" + i;
			transform.localScale = Vector3.one;
			transform.localPosition = Vector3.zero;
			// Prefab children 0, 5, 6 and 7 must exist and carry UIDragObject, otherwise GetChild
			// or the target assignment throws. Each gets this grid as its drag target.
			Transform child = transform.GetChild(0);
			UIDragObject component = child.GetComponent<UIDragObject>();
			component.target = base.transform;
			child = transform.GetChild(5);
			component = child.GetComponent<UIDragObject>();
			component.target = base.transform;
			child = transform.GetChild(6);
			component = child.GetComponent<UIDragObject>();
			component.target = base.transform;
			child = transform.GetChild(7);
			component = child.GetComponent<UIDragObject>();
			component.target = base.transform;
		}
		// Calling Start directly sets mStarted and lays the new rows out at once instead of
		// waiting for Update.
		this.Start();
	}

	/// <summary>
	/// Compares the integers after the first underscore, so EventRankLv_10 comes after
	/// EventRankLv_2, where a string compare would put it first. A name without an underscore is
	/// parsed whole, and any non-numeric suffix makes int.Parse throw.
	/// </summary>
	public static int SortByName(Transform a, Transform b)
	{
		int num = a.name.IndexOf("_");
		string s = a.name.Substring(num + 1, a.name.Length - num - 1);
		int num2 = int.Parse(s);
		int num3 = b.name.IndexOf("_");
		string s2 = b.name.Substring(num3 + 1, b.name.Length - num3 - 1);
		int num4 = int.Parse(s2);
		if (num2 < num4)
		{
			return -1;
		}
		if (num2 > num4)
		{
			return 1;
		}
		return 0;
	}

	public void Reposition()
	{
		if (!this.mStarted)
		{
			this.repositionNow = true;
			return;
		}
		Transform transform = base.transform;
		int num = 0;
		int num2 = 0;
		if (this.sorted)
		{
			List<Transform> list = new List<Transform>();
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child)
				{
					// With hideInactive on, inactive children are dropped here, so the activity
					// check in the loop below lets every listed child through.
					if (!this.hideInactive || NGUITools.GetActive(child.gameObject))
					{
						list.Add(child);
					}
				}
			}
			list.Sort(new Comparison<Transform>(GridRankLvList.SortByName));
			int j = 0;
			int count = list.Count;
			while (j < count)
			{
				Transform transform2 = list[j];
				if (!(!NGUITools.GetActive(transform2.gameObject) & this.hideInactive))
				{
					float z = transform2.localPosition.z;
					// num counts cells along the current line and num2 counts lines. Horizontal
					// fills x first: with 200 by 200 cells and maxPerLine 3, the fourth child goes
					// to (0, -200). Vertical swaps the roles and fills downward first. The child's
					// own z is kept.
					transform2.localPosition = ((this.arrangement != GridRankLvList.Arrangement.Horizontal) ? new Vector3(this.cellWidth * (float)num2, -this.cellHeight * (float)num, z) : new Vector3(this.cellWidth * (float)num, -this.cellHeight * (float)num2, z));
					// The pre-increment advances before the test, so a line wraps right after its
					// maxPerLine-th item.
					if (++num >= this.maxPerLine && this.maxPerLine > 0)
					{
						num = 0;
						num2++;
					}
				}
				j++;
			}
		}
		else
		{
			for (int k = 0; k < transform.childCount; k++)
			{
				Transform child2 = transform.GetChild(k);
				if (!(!NGUITools.GetActive(child2.gameObject) & this.hideInactive))
				{
					float z2 = child2.localPosition.z;
					child2.localPosition = ((this.arrangement != GridRankLvList.Arrangement.Horizontal) ? new Vector3(this.cellWidth * (float)num2, -this.cellHeight * (float)num, z2) : new Vector3(this.cellWidth * (float)num, -this.cellHeight * (float)num2, z2));
					if (++num >= this.maxPerLine && this.maxPerLine > 0)
					{
						num = 0;
						num2++;
					}
				}
			}
		}
		// Moving children changes the content bounds, so the panel's scrollbars are refreshed
		// after each layout.
		UIDraggablePanel uIDraggablePanel = NGUITools.FindInParents<UIDraggablePanel>(base.gameObject);
		if (uIDraggablePanel != null)
		{
			uIDraggablePanel.UpdateScrollbars(true);
		}
	}

	private void DestroyChildren()
	{
		// DestroyImmediate removes each child at once, so counting down keeps the remaining
		// indices valid.
		for (int i = base.transform.GetChildCount() - 1; i >= 0; i--)
		{
			UnityEngine.Object.DestroyImmediate(base.transform.GetChild(i).gameObject);
		}
	}
}
