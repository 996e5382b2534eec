/*
 * Base component holding an item code and a local placement, leaving GetPoint to each subclass.
 */
using UnityEngine;

public abstract class AttachmentField : MonoBehaviour {
	
	public int		itemCode		= -1;
	public Vector3	localPosition	= Vector3.zero;
	public Vector3	localRotation	= Vector3.zero;
	public Vector3	localScale		= Vector3.one;
	
	public abstract int GetPoint();
}
