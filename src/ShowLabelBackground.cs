/*
 * Stretches a sibling background vertically to fit this label's text once NGUI assets are ready.
 * The coroutine waits frame by frame until every sprite under Back has an atlas and every label
 * under temp has a font. It then divides the label's world height by the height of temp's widgets
 * and applies that ratio to Back's Y scale, plus 10.
 */
using UnityEngine;
using System.Collections;

public class ShowLabelBackground : MonoBehaviour {
	
	Bounds boundsLabel;
	Bounds boundsBack;
	Bounds boundsTmp;
	Transform Back;
	Transform Tmp;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(OnStart());
	}
	
	IEnumerator OnStart()
	{
		Back = transform.parent.Find("Back");
		Tmp = transform.parent.Find("temp");
		
		foreach (UISprite ui in Back.GetComponentsInChildren<UISprite>())
		{
			while (ui.atlas == null)
			{
				yield return 1;
			}
		}
		
		foreach (UILabel label in Tmp.GetComponentsInChildren<UILabel>())
		{
			while (label.font == null)
			{
				yield return 1;
			}
		}
		
		string str = gameObject.GetComponent<UILabel>().text;
		boundsLabel = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false, false) ;
		boundsTmp 	= NGUIMath.CalculateAbsoluteWidgetBounds(Tmp, false, false) ;
		float miny = boundsLabel.min.y;
		float maxy = boundsLabel.max.y;
		
		// For example, a label 60 units tall against a temp height of 20 gives 3, so a Back Y
		// scale of 40 becomes 40*3+10 = 130; a zero-height temp makes the division yield infinity
		// or NaN.
		float scale = (boundsLabel.max.y-boundsLabel.min.y)/(boundsTmp.max.y-boundsTmp.min.y);
		
		Back.transform.localScale = new Vector3(Back.transform.localScale.x,
												Back.transform.localScale.y *scale+10,
												Back.transform.localScale.z);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
