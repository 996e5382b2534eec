/*
 * Serves as the dance scene's event hub, derived from EventControl, and holds the shared state
 * other components read: start time, preload count, started flag and a JSON dance-data string.
 * Starting the dance records the time and begins a repeating TimePass tick. A communication
 * waiting box can be shown or hidden on demand.
 */
using System;
using UnityEngine;
using MyJSON;

public class DanceControl : EventControl<DanceControl, int>
{
	private class ControlData
	{
		/// <summary>
		/// Interval in seconds between TimePass events.
		/// </summary>
		public const float timeStep = 0.3f;

		public float startGameTime = 0f;
        public int preloading = 0;
        public bool startDance = false;
		public GameObject waiting = null;		//通讯等待框
        public string danceData = string.Empty;
	}

    [HideInInspector]
    public string[] extraFields;
    [HideInInspector]
    public GameObject[] extraItems;

	private ControlData _controlData = new ControlData();

	/// <summary>
	/// Finds the object tagged Waiting on first use and caches its first child. If no such object
	/// exists yet, the search repeats on the next access.
	/// </summary>
	private GameObject _waiting
	{
		get
		{
			if(_controlData.waiting == null)
			{
				GameObject waitingRoot = GameObject.FindWithTag("Waiting");
				_controlData.waiting = waitingRoot == null ? null : waitingRoot.transform.GetChild(0).gameObject;
			}
			return _controlData.waiting;
		}
	}

	#region property
	public float startGameTime
	{
		set{_controlData.startGameTime = value;}
		get{return _controlData.startGameTime;}
	}

	public float realTime
	{
        // UTC time in seconds, wrapped modulo 100000.
        get { return (float)(DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerSecond % 100000d); }
	}

    public float passTime
	{

		get{ return TimeSince(startGameTime); }
	}

    public float TimeSince(float time)
	{
		float t = realTime - time;
		// Undoes one wrap of realTime: a start at 99990 read at 5 gives -99985, and adding 100000
		// yields 15 seconds.
		return t < 0f ? t + 100000f : t;
	}

    public int preloading
    {
        // Fires PreloadFinish only when the count changes to 0, before the new value is stored;
        // setting the same value again fires nothing.
        set { if (_controlData.preloading != value) {
                if (value == 0)                
                    TriggerEvent(DanceEvent.PreloadFinish);
                _controlData.preloading = value; }}
        get { return _controlData.preloading; }
    }
    public bool startDance
    {
        set{ _controlData.startDance = value;}
        get{return _controlData.startDance;}
    }

    public string danceData
    {
        set { _controlData.danceData = value; }
        get { return _controlData.danceData; }
    }

    /// <summary>
    /// Parses the whole string on each call and returns null for a missing key.
    /// </summary>
    public JsonData GetDanceData(string key)
    {
        JsonData json = JsonMapper.ToObject(danceData);
        return json.ContainsKey(key) ? json[key] : null;
    }
    public void SetDanceData(string key, object data)
    {
        // Only these boxed types are written. Any other value leaves the key untouched, though the
        // data is still re-serialized.
        JsonData json = JsonMapper.ToObject(danceData);
        if (data is bool)                    json[key] = (bool)data;
        else if (data is double)             json[key] = (double)data;
        else if (data is float)              json[key] = (float)data;
        else if (data is int)                json[key] = (int)data;
        else if (data is byte)               json[key] = (byte)data;
        else if (data is long)               json[key] = (long)data;
        else if (data is string)             json[key] = (string)data;
        danceData = json.ToJson();
    }
	#endregion

	#region override method
	protected override void OnEventTrigger(int eventFlag, params object[] args)
	{
		switch (eventFlag)
		{
            case (int)DanceEvent.StartDance:
				startDance = true;
				startGameTime = realTime;
                // Calls Run at once and then every timeStep seconds.
                InvokeRepeating("Run", 0f, ControlData.timeStep);
				break;
			default:
				break;
		}
	}

    private void Run()
    {
        TriggerEvent(DanceEvent.TimePass);
    }
	#endregion

    void Start()
    {
        // Deactivates the notice dialog if one exists when the scene starts.
        if(NoticeDlg.instance != null)
        {
            NoticeDlg.instance.actived = false;
        }
    }

	#region interface

	public void StartWaiting()
	{
		if (_waiting != null)
			_waiting.SetActive (true);
	}

	public void EndWaiting()
	{
		if (_waiting != null)
			_waiting.SetActive (false);
	}
	#endregion
}
