/*
 * Resizes a dialog background every frame to fit this label. Start finds Back and temp once. Each
 * Update returns early until all sprites and labels under this object and under temp have their
 * atlas and font. It then sets Back's Y scale to temp's Y scale times the label-to-temp height
 * ratio, plus 32.
 */
using UnityEngine;

public class ShownoticeDlgBack : MonoBehaviour {

	Bounds boundsLabel;
	Bounds boundsBack;
	Bounds boundsTmp;
	Transform Back;
	Transform Tmp;
	public float xx;
	
	void Start()
	{
		Back = transform.parent.Find("Back");
		Tmp = transform.parent.Find("temp");
	}
	
	// Update is called once per frame
	void Update () {
		// Because these checks run in Update rather than once, the resize repeats every frame
		// after assets load and follows any later change to the text.
		foreach (UISprite ui in transform.GetComponentsInChildren<UISprite>())
		{
			if (ui.atlas == null)
			{
				return;
			}
		}
		foreach (UISprite ui in Tmp.GetComponentsInChildren<UISprite>())
		{
			if (ui.atlas == null)
			{
				return;
			}
		}
		foreach (UILabel label in transform.GetComponentsInChildren<UILabel>())
		{
			if (label.font == null)
			{
				return;
			}
		}
		foreach (UILabel label in Tmp.GetComponentsInChildren<UILabel>())
		{
			if (label.font == null)
			{
				return;
			}
		}
		
		string str = gameObject.GetComponent<UILabel>().text;
		boundsLabel = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false, false) ;
		boundsTmp 	= NGUIMath.CalculateAbsoluteWidgetBounds(Tmp, false, false) ;
		float miny = boundsLabel.min.y;
		float maxy = boundsLabel.max.y;
		
		float scale = (boundsLabel.max.y-boundsLabel.min.y)/(boundsTmp.max.y-boundsTmp.min.y);
		// The ratio never drops below 3, so short text still gets a minimum height; with a temp Y
		// scale of 20 the result is at least 20*3+32 = 92.
		if(scale < 3)
		{
			scale = 3;
		}
		Back.transform.localScale = new Vector3(Back.transform.localScale.x,
		                                        Tmp.transform.localScale.y *scale+32,
		                                        Back.transform.localScale.z);
	}
}
