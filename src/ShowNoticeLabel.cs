/*
 * Sizes a notice dialog around its label. After waiting for atlases under Back and fonts under
 * temp, it measures the label height against temp. It sets Back's Y scale to 26 times that ratio
 * plus 90 and moves ButtonOK to half that height below the origin, raised by 56. Back's previous Y
 * scale plays no part in the result.
 */
using UnityEngine;
using System.Collections;

public class ShowNoticeLabel : MonoBehaviour {
	
	Bounds boundsLabel;
	Bounds boundsBack;
	Bounds boundsTmp;
	Transform Back;
	Transform Tmp;
	Transform ButtonOK;
	Transform ButtonCancel;
	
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
		
		ButtonOK = transform.parent.Find("ButtonOK");
		ButtonCancel = transform.parent.Find("ButtonCancel");
		
		string str = gameObject.GetComponent<UILabel>().text;
		boundsLabel = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false, false) ;
		boundsTmp 	= NGUIMath.CalculateAbsoluteWidgetBounds(Tmp, false, false) ;
		float miny = boundsLabel.min.y;
		float maxy = boundsLabel.max.y;
		
		// Worked example: a ratio of 2 gives a Back height of 26*2+90 = 142, and ButtonOK's Y
		// becomes -142/2 + 56 = -15.
		float scale = (boundsLabel.max.y-boundsLabel.min.y)/(boundsTmp.max.y-boundsTmp.min.y);
		
		Back.transform.localScale = new Vector3(Back.transform.localScale.x,
		                                        26*scale +90,
		                                        Back.transform.localScale.z);
		
		ButtonOK.transform.localPosition = new Vector3(ButtonOK.transform.localPosition.x,
		                                                -(26*scale+90)/2 + 56,
		                                                ButtonOK.transform.localPosition.z);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
