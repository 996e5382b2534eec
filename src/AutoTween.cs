/*
 * Keeps a label scrolling across its parent panel when the text is too wide to fit. Starting 0.3 s
 * after Start and then once per second, StartTween measures the label against the panel's clip
 * width (clipRange.z). If the label is wider, it sets up and starts the TweenPosition. If it is
 * narrower, it resets the label and stops the tween.
 */
using UnityEngine;

public class AutoTween : MonoBehaviour {
	UILabel thisLabel;
	TweenPosition tween;
	UIPanel panel;
	// Use this for initialization
	void Start () {
		thisLabel = transform.GetComponent<UILabel>();
		tween = transform.GetComponent<TweenPosition>();
		panel = ((Transform)transform.parent.transform).GetComponent<UIPanel>();
		InvokeRepeating("StartTween", 0.3f, 1.0f);
	}

	void StartTween(){
		if(tween != null){
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform.parent, transform, true);
			
			if(!Mathf.Approximately(b.size.x, panel.clipRange.z) &&
			   b.size.x > panel.clipRange.z){
				// The tween is set up only while it is stopped, so a scroll already running is not
				// restarted on every tick.
				if(!tween.enabled){
					panel.clipRange = new Vector4(0, 0, panel.clipRange.z, panel.clipRange.w);
					transform.localPosition = new Vector3(0,0,-1);
					// The label starts just past the right edge and ends just past the left. For
					// example, with clip width 200 and label width 400, it runs from 300 to -300.
					tween.from = new Vector3((panel.clipRange.z + b.size.x)/2, tween.from.y, tween.from.z);
					tween.to = new Vector3(-(panel.clipRange.z + b.size.x)/2, tween.to.y, tween.to.z);
					// The duration gives a fixed speed of 40 units per second. With the same
					// numbers, (|300-400|+200)/40 = 7.5 s.
					tween.duration = Mathf.Abs((Mathf.Abs(tween.from.x-b.size.x)+panel.clipRange.z)/40);
					tween.enabled = true;
				}
			}
			else if(b.size.x < panel.clipRange.z && tween.enabled){
				transform.localPosition = new Vector3(0,0,-1);
				tween.enabled = false;
			}
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
