/*
 * A one-shot timer on real, unscaled time. Enabling it restarts the count. After duration seconds,
 * it sends callWhenFinished, with itself as argument, and disables itself.
 */
using UnityEngine;

[AddComponentMenu("System/Timer")]
public class Timer : MonoBehaviour
{
	public float duration;

	public GameObject eventReceiver;

	public string callWhenFinished;

	private float _time;

	public float PassTime
	{
		get
		{
			return Time.realtimeSinceStartup - this._time;
		}
	}

	private void OnEnable()
	{
		this._time = Time.realtimeSinceStartup;
	}

	private void Start()
	{
		// Without a receiver, the message goes to this object.
		if (this.eventReceiver == null)
		{
			this.eventReceiver = base.gameObject;
		}
	}

	private void Update()
	{
		if (Time.realtimeSinceStartup - this._time > this.duration)
		{
			if (!string.IsNullOrEmpty(this.callWhenFinished))
			{
				this.eventReceiver.SendMessage(this.callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			base.enabled = false;
		}
	}
}
