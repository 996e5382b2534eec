/*
 * Drives a settings panel with two volume scroll bars, a pair of invite toggle buttons and a user
 * ID label. Start seeds the bars from the stored 0–100 volumes and fills the label. It then starts
 * OnStart, which waits for the label's font. If the ID is wider than the clipping panel, OnStart
 * appends a gap and a second copy of the ID and records one copy's width in _offset. Update copies
 * the music bar to the background AudioSource every frame and, when _offset is set, scrolls the
 * label by that width in repeating passes. The invite handlers store the flag in UserMgr and send
 * it with the current volume through ClientSocket.
 */
using System.Collections;
using UnityEngine;

public class SoundControl : MonoBehaviour
{
	public GameObject soundControl;

	public GameObject musicControl;

	public GameObject PanelUpdate;

	public GameObject inviteOffBtutton;

	public GameObject inviteOnBtutton;

	public UILabel UID;

	private GameObject BGMusic;

	private UIScrollBar bar;

	private UIScrollBar soundBar;

	private AudioSource sound;

	public GameObject BBSButton;

	public GameObject BBSlabel;

	private int _index;

	private float _deltaTime;

	private Vector3 _position;

	private Vector3 _offset;

	private TweenPosition _tweener;

	private void Start()
	{
		// The forum button and its label are shown for one platform name only.
		bool flag = Singleton<Platform>.instance.platform.platformName == "Cmge";
		this.BBSButton.SetActive(flag);
		this.BBSlabel.SetActive(flag);
		// FindGameObjectWithTag returns null when no object has the BGMusic tag, and the
		// GetComponent call two lines down would then throw.
		this.BGMusic = GameObject.FindGameObjectWithTag("BGMusic");
		this.bar = this.musicControl.GetComponent<UIScrollBar>();
		this.sound = this.BGMusic.GetComponent<AudioSource>();
		this.soundBar = this.soundControl.GetComponent<UIScrollBar>();
		// Stored volumes are 0 to 100 and the bars use 0 to 1, so 75 becomes 0.75.
		this.bar.scrollValue = (float)UserMgr.getInstance.BGVolume / 100f;
		this.soundBar.scrollValue = (float)UserMgr.getInstance.SoundVolume / 100f;
		this.UID.text = UserMgr.getInstance.userID;
		base.StartCoroutine(this.OnStart());
	}

	private IEnumerator OnStart()
	{
		// The label cannot be measured until it has a font, so this yields one frame at a time
		// until it does.
		while (this.UID.font == null)
		{
			yield return 1;
		}
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.UID.transform.parent, this.UID.transform, true, false);
		float width = UIPanel.Find(this.UID.transform, false).clipRange.z;
		// clipRange.z is the panel's visible width. An ID that fits, or is about equal, leaves
		// _offset at zero and never scrolls.
		if (!Mathf.Approximately(bounds.size.x, width) && bounds.size.x > width)
		{
			this.UID.text += "   ";
			bounds = NGUIMath.CalculateRelativeWidgetBounds(this.UID.transform.parent, this.UID.transform, true, false);
			// The width of the ID plus its three-space gap is the scroll distance. Moving the
			// label left by it puts the appended copy where the first one began.
			this._offset = new Vector3(bounds.size.x, 0f);
			this.UID.text += UserMgr.getInstance.userID;
			// _position is the resting position that every scroll pass starts from.
			this._position = this.UID.transform.localPosition;
		}
		yield break;
	}

	private void Update()
	{
		this.sound.volume = this.bar.scrollValue;
		if (this._offset == Vector3.zero)
		{
			return;
		}
		// A disabled tweener means a pass has ended. _index alternates between 0 and 1: on 0 a
		// second pass starts at once, on 1 the tweener is cleared so the idle timer runs. The
		// result is two passes, then a pause of about 2.5 seconds.
		if (this._tweener != null && !this._tweener.enabled)
		{
			if (this._index == 1)
			{
				this._tweener = null;
			}
			else
			{
				// Duration grows with distance at 0.012 seconds per unit, so a 500-unit offset
				// scrolls for 6 seconds. Resetting from makes each pass start at _position.
				this._tweener = TweenPosition.Begin(this.UID.gameObject, this._offset.x * 0.012f, this._position - this._offset, false, null);
				this._tweener.from = this._position;
			}
			this._index = (this._index + 1) % 2;
		}
		if (this._deltaTime > 2.5f)
		{
			this._tweener = TweenPosition.Begin(this.UID.gameObject, this._offset.x * 0.012f, this._position - this._offset, false, null);
			this._tweener.from = this._position;
			this._deltaTime = 0f;
		}
		if (this._tweener == null)
		{
			// Idle time counts only while no tween is running, and the first pass also waits here.
			this._deltaTime += Time.deltaTime;
		}
	}

	public void Init()
	{
		// Exactly one button is shown. Any nonzero flag is handled like 1 and shows the off
		// button.
		if (UserMgr.getInstance.byForbidInvite == 0)
		{
			this.inviteOffBtutton.SetActive(false);
			this.inviteOnBtutton.SetActive(true);
		}
		else
		{
			this.inviteOffBtutton.SetActive(true);
			this.inviteOnBtutton.SetActive(false);
		}
	}

	private void OpenUpdateDlg(GameObject gameObject)
	{
		base.gameObject.SetActive(false);
		Singleton<ClientSocket>.instance.SendMessage(700, 109, new object[]
		{
			0
		});
	}

	private void inviteOff()
	{
		// inviteOff stores 0 and shows the on button, and inviteOn does the reverse. Both write
		// the flag before sending, so the message carries the new value.
		UserMgr.getInstance.byForbidInvite = 0;
		this.inviteOffBtutton.SetActive(false);
		this.inviteOnBtutton.SetActive(true);
		if (this.sound.volume < 0f)
		{
			this.sound.volume = 1f;
		}
		else if (this.sound.volume > 100f)
		{
			this.sound.volume = 99f;
		}
		// Volume goes out scaled by 100, rounded and cast to byte, so 0.5 is sent as 50, followed
		// by the invite flag.
		Singleton<ClientSocket>.instance.SendMessage(700, 27, new object[]
		{
			(byte)Mathf.RoundToInt(this.sound.volume * 100f),
			UserMgr.getInstance.byForbidInvite
		});
	}

	private void inviteOn()
	{
		UserMgr.getInstance.byForbidInvite = 1;
		this.inviteOffBtutton.SetActive(true);
		this.inviteOnBtutton.SetActive(false);
		if (this.sound.volume < 0f)
		{
			this.sound.volume = 1f;
		}
		else if (this.sound.volume > 100f)
		{
			this.sound.volume = 99f;
		}
		Singleton<ClientSocket>.instance.SendMessage(700, 27, new object[]
		{
			(byte)Mathf.RoundToInt(this.sound.volume * 100f),
			UserMgr.getInstance.byForbidInvite
		});
	}

	private void OnBBSClick()
	{
		// Opens a fixed web address through Application.OpenURL.
		Application.OpenURL("http://bbs.forum.example/forum.php?mod=forumdisplay&fid=62");
	}
}
