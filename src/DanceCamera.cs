/*
 * Drives the dance camera's Animation component from events on the shared DanceControl hub: clip
 * swaps, play or pause requests, camera locks and the start-of-dance play. Whether the camera
 * animation runs is loaded from and saved back to the user's _stopCamera setting (0 means play),
 * and that setting is also published as "camera_flag" in the dance data. A paused camera keeps its
 * clip time in _animationTime so a later play resumes where it stopped. A lock instead poses the
 * camera on the first frame of a fixed Camera_NNN clip.
 */
using UnityEngine;
using MyJSON;

public class DanceCamera : MonoBehaviour 
{
    [HideInInspector]
    public string[] extraFields;
    [HideInInspector]
    public GameObject[] extraItems;
    [HideInInspector]
    public Vector3[] cameraPositions;

    /// <summary>
    /// All runtime camera state lives in this one object; the private properties below only forward
    /// to its fields.
    /// </summary>
    private CameraData _cameraData = new CameraData();
    #region property

    private bool _playCamera
    {
		set{ _cameraData.playCamera = value; }
        get{return _cameraData.playCamera; }
    }
    private bool _lockCamera
    {
        set { _cameraData.lockCamera = value; }
        get { return _cameraData.lockCamera; }
    }
    private bool _startCamera
    {
        set { _cameraData.startCamera = value; }
        get { return _cameraData.startCamera; }
    }
    private float _animationTime
    {
        set { _cameraData.animationTime = value; }
        get { return _cameraData.animationTime; }
    }
    #endregion
    private class CameraData
    {
        public bool playCamera = false;
        public bool lockCamera = false;
        public bool startCamera = false;
        public float animationTime = 0f;
    }

    void Awake ()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(
            DanceEvent.CameraSwap, CameraSwapEvent);
        EventControl<DanceControl, int>.instance.AddEventHanlder(
            DanceEvent.SwitchCamera, SwitchCamera);
        EventControl<DanceControl, int>.instance.SetDanceData(
            "camera_flag", UserMgr.getInstance._stopCamera);
        EventControl<DanceControl, int>.instance.AddEventHanlder(
            DanceEvent.StartDance, CameraAniPlay);
    }
    // Use this for initialization
    void Start ()
    {
        // Start runs after every Awake, so _stopCamera has already been published as camera_flag;
        // 0 enables playback, any other value disables it.
        _playCamera = UserMgr.getInstance._stopCamera == 0;
    }
    void OnDestroy()
    {
        // Saves the flag back in inverted form, where playing writes 0 and stopped writes 1, then
        // persists the user info.
        UserMgr.getInstance._stopCamera = _playCamera ? 0 : 1;
        UserMgr.getInstance.WriteUserInfo();
    }

    private void SwitchCamera(params object[] args)
    {
        string data = (string)args[0];
        JsonData json = JsonMapper.ToObject(data);

        // A message with "lock" takes precedence: locking forces a stop, while unlocking resumes
        // only if playback is enabled. toCamera defaults to 10, which SwitchCamera treats as no
        // explicit target.
        if (json.ContainsKey("lock"))
        {
            bool lockCamera = json["lock"].ToBoolean();
            int toCamera = json.ContainsKey("toCamera") ? json["toCamera"].ToInt() : 10;
            SwitchCamera(!lockCamera && _playCamera, toCamera);
            _lockCamera = lockCamera;
        }
        else
        {
            bool play = json["play"].ToBoolean();
            // While locked, a play request only updates the stored preference, so it takes effect
            // on the next unlock.
            if (!_lockCamera)
            {
                SwitchCamera(play, 10);
            }
            _playCamera = play;
        }
    }

    /// <summary>
    /// Resuming restores the saved clip time before Play. Stopping saves the current time and poses
    /// the lock clip, and does nothing until _startCamera is set. If the animation is already
    /// stopped, only an explicit target other than 10 re-poses the camera; for example, the club
    /// mode's lock to 12 gives Camera_012.
    /// </summary>
    private void SwitchCamera(bool play, int lockToCamera = 10)
    {
        if (play)
        {
            if (!GetComponent<Animation>().isPlaying)
            {
                GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = _animationTime;
                GetComponent<Animation>().Play();
            }
        }
        else if (_startCamera)
        {
            if (GetComponent<Animation>().isPlaying)
            {
                _animationTime = GetComponent<Animation>()[GetComponent<Animation>().clip.name].time;
                LockCamera(lockToCamera);
            }
            else if (lockToCamera != 10)
            {
                LockCamera(lockToCamera);
            }
        }
    }

	/// <summary>
	/// Swaps to a clip and marks the camera as started, which lets the stop path in SwitchCamera
	/// act.
	/// </summary>
	private void CameraSwap (int toCamera)
	{
        SwapCamera(toCamera);
        _startCamera = true;
	}

    private void CameraSwapEvent(params object[] args)
    {
        if (_playCamera)
        {
            string data = (string)args[0];
            JsonData json = JsonMapper.ToObject(data);
            int toCamera = json["toCamera"].ToInt();
            SwapCamera(toCamera);
        }
    }
    private void SwapCamera(int toCamera)
    {
        // Clip names are zero-padded to three digits, so 7 selects Camera_007 and 12 selects
        // Camera_012.
        GetComponent<Animation>().clip = GetComponent<Animation>().GetClip("Camera_" + toCamera.ToString().PadLeft(3, '0'));
        // A swap that arrives while playing with playback disabled poses the default Camera_010
        // clip instead. It also clears the saved time, so the new clip later starts from zero.
        if (GetComponent<Animation>().isPlaying && !_playCamera)
        {
            LockCamera();
            _animationTime = 0f;
        }
        else
        {
            GetComponent<Animation>().Play();
        }
    }

    /// <summary>
    /// Poses the camera on the clip's first frame without leaving it running. Stop rewinds the
    /// state, enabling it and calling Sample applies that pose once, and disabling it afterwards
    /// keeps it from advancing.
    /// </summary>
    private void LockCamera(int lockToCamera = 10)
	{
		string lockClipName = "Camera_" + lockToCamera.ToString().PadLeft(3, '0');
		GetComponent<Animation> ().Play (lockClipName);
		GetComponent<Animation> ().Stop ();
		GetComponent<Animation> () [lockClipName].enabled = true;
		GetComponent<Animation> ().Sample ();
		GetComponent<Animation> () [lockClipName].enabled = false;
	}

    private void CameraShowIndex(params object[] args)
    {
        if (GetComponent<Animation>().isPlaying)
        {
            GetComponent<Animation>().Stop();
        }

        int nClusterId = (int)args[0];
        // Always uses the first preset position regardless of the argument, facing the opposite
        // way by a 180 degree turn about Y.
        gameObject.transform.position = cameraPositions[0];
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
    }

    private void CameraAniPlay(params object[] args)
    {
        // Plays the component's current default clip when the dance starts.
        gameObject.GetComponent<Animation>().Play();
    }
}
