/*
 * Fades the scene in at start: iTween adds a full-screen camera fade using tex_fadeFrom, then
 * fades from full cover over 0.7 seconds and calls back this object.
 */
using System.Collections;
using UnityEngine;

public class Swap : MonoBehaviour
{
	public Texture2D tex_fadeFrom;

	private void Start()
	{
		iTween.CameraFadeAdd(this.tex_fadeFrom);
		Hashtable hashtable = new Hashtable();
		hashtable.Add("amount", 1);
		hashtable.Add("time", 0.7f);
		hashtable.Add("oncomplete", "Isolate_fadeComplete");
		hashtable.Add("oncompletetarget", base.gameObject);
		iTween.CameraFadeFrom(hashtable);
	}

	private void Update()
	{
	}
}
