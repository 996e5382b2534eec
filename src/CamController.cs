/*
 * Picks a webcam, asks the user for camera permission, and streams the picture into the UITexture
 * on box. Switching alternates between the first and second device and mirrors box. Capturing
 * copies the current frame into PictureModel and then closes the camera. GetInstance returns
 * whichever instance last ran Start.
 */
using UnityEngine;
using System.Collections;

public class CamController : MonoBehaviour {

	private static CamController m_CamController;

	public string deviceName;
	public GameObject box;
	public UILabel label;

	private WebCamTexture tex;
	/// <summary>
	/// The device list is read once, when the component is created; devices plugged in later are
	/// not seen.
	/// </summary>
	private WebCamDevice[] devices = WebCamTexture.devices;
	private PictureModel m_PictureModel;

	public static CamController GetInstance(){
		return m_CamController;
	}

	void Start () {
		m_CamController = this;
		m_PictureModel = PictureModel.singlen ();
		// Uses the second device when there is more than one, else the first; with two devices,
		// index 1 is chosen.
		deviceName = devices [devices.Length > 1 ? 1 : 0].name;
		StartCoroutine (getCameraDevice ());
	}

	IEnumerator getCameraDevice(){
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		if(Application.HasUserAuthorization(UserAuthorization.WebCam))
		{
			// Stops and destroys the previous texture first, so a restart from chanceCamera does
			// not leave the old stream running.
			if (tex != null) { tex.Stop(); Destroy(tex); }
			tex = new WebCamTexture(deviceName, 400, 300, 12);
			box.GetComponent<UITexture>().mainTexture = tex;
			tex.Play();
		}
	}

	public void myDestroy(){
		if (tex != null) {
			tex.Stop ();
		}
	}

	private void cutPicture(){
		if (tex != null) {
			tex.Pause ();
			// Pausing first keeps the frame still while its pixels are copied into a texture of
			// the same size.
			Texture2D w = new Texture2D (tex.width, tex.height);
			w.SetPixels (tex.GetPixels ());
			w.Apply ();
			PictureModel.singlen ().imageDirectory = w;
			tex.Stop ();
			PromptDlg.getInstance.init ("您的头像已更新！", new Vector3 (0, 90f, -500), NoticeDlg.instance.transform.parent.gameObject, -500);
		}
		PlayerInfo.senglen ().SendMessage ("cameraClose");
	}

	private void chanceCamera(){
		tex.Stop ();
		// Toggles between device 0 and device 1; with one device, both branches pick device 0.
		if (deviceName == devices [0].name) {
			deviceName = devices [devices.Length > 1 ? 1 : 0].name;
		} else {
			deviceName = devices [0].name;
		}
		// Turns box 180 degrees about Y each switch, so every second switch restores the original
		// orientation.
		box.transform.Rotate (new Vector3 (0, 180, 0));
		StartCoroutine (getCameraDevice ());
	}
}
