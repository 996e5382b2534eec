/*
 * Once in Start, moves this object to a position built from the label's scaled size, the
 * background's borders and the label's inset.
 */
using UnityEngine;

public class TooltipButton : MonoBehaviour
{
	public UILabel text;

	public UISlicedSprite background;

	private Vector3 mSize;

	private void Start()
	{
		Transform transform = this.text.transform;
		Vector3 localPosition = transform.localPosition;
		Vector3 localScale = transform.localScale;
		this.mSize = this.text.relativeSize;
		this.mSize.x *= localScale.x;
		this.mSize.y *= localScale.y;
		// Width is the scaled label width plus both side borders plus twice the label's inset past
		// the left border, e.g. 100 + 8 + 8 + (12 − 8)·2 = 124.
		this.mSize.x += this.background.border.x + this.background.border.z + (localPosition.x - this.background.border.x) * 2f;
		this.mSize.y += this.background.border.y + this.background.border.w + (-localPosition.y - this.background.border.y) * 2f - 25f;
		this.mSize.z = 1f;
		base.transform.localPosition = this.mSize;
	}

	private void Update()
	{
	}
}
