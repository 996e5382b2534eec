using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/Resource/Popup")]
public class Popup : ResourceHandler
{
	public static GameObject popupParent = null;

	public GameObject parent = null;
	public bool fixedParent = false;
	public bool parentPass = false;
	public bool closeWhenPopup = false;
	public bool adjustDepths = false;
	public bool animated = true;
	public bool closeUnload = true;

	public bool checkMask = true;
	public bool touchClose = false;

	public bool autoClose = false;

	public int closeTweenGroup = 1;

	protected Popup _popupParent = null;
	protected GameObject _popup = null;

	private IEnumerator popupFinishRoutine = null;
	private MonoBehaviour popupFinishOwner = null;

	private MonoBehaviour activeMonoBehaviour
	{
		get
		{
			if (PopupMask.instance != null && PopupMask.instance.gameObject.activeInHierarchy)   return PopupMask.instance;
			if (AssetUpdate.instance != null)  return AssetUpdate.instance;
			return NGUITools.FindInParents<UIRoot>(gameObject);
		}
	}

	void Start()
	{
		parent = fixedParent ? popupParent : parent;

		resource.resourceType = typeof(GameObject);
	}

	void Update()
	{
		if (!autoClose)	return;
		if (!PopupMask.selected)	return;
		ClosePopup();
	}

	IEnumerator OnUpdate()
	{
		while (!PopupMask.selected)	yield return 1;
		ClosePopup();
	}

	public Color maskColor1 = new Color(0f, 0f, 0f, 0.7f);
	public void OnClick()
	{
		if (!enabled)	return;
		activeMonoBehaviour.StartCoroutine(DelayOnClick());
	}

	public bool isOpenInterval=false;
	public float mIntervalTime=0;
	IEnumerator DelayOnClick()
	{
		if (mIntervalTime > 0)
			yield break;
		mIntervalTime = 1;
		if (_popup == null)
		{
			if (closeWhenPopup && _popupParent != null)
			{
				bool dynamicLoading = resource.dynamicLoading;
				string resourcePath = resource.resourcePath;

				_popupParent.ClosePopup();

				while (_popupParent._popup != null)	yield return 1;

				yield return 1;
				activeMonoBehaviour.StartCoroutine(ResetBundle(_popupParent, _popupParent.resource.dynamicLoading, _popupParent.resource.resourcePath));

				bool parentIsOpenInterval=_popupParent.isOpenInterval;

				_popupParent.resource.dynamicLoading = dynamicLoading;
				_popupParent.resource.resourcePath = resourcePath;
				_popupParent.isOpenInterval = false;
				_popupParent.OnClick();
				_popupParent.isOpenInterval = parentIsOpenInterval;
				yield break;
			}

			Object asset = null;
			if (resource.dynamicLoading)
			{
				if (resource.isLoading)
				{
					mIntervalTime = -1;
					yield break;
				}
				while (!resource.bundle.isDone)	yield return 1;
	 			asset = resource.bundle.resource;
			}
			else
			{
				asset = resource.resource;
			}

			if (asset == null)
			{
				mIntervalTime = -1;
				yield break;
			}

			parent = parent == null ? (UIPanel.Find(transform) == null ? (transform.parent == null ? gameObject : transform.parent.gameObject) : UIPanel.Find(transform).gameObject) : parent;

			_popup = Resource.LoadGameObject(asset, parent, adjustDepths);

			foreach (Popup popup in _popup.GetComponentsInChildren<Popup>())
			{
				popup._popupParent = this;
				if (popup.parentPass)	popup.parent = parent;

			}

			foreach (PopupClose popupClose in _popup.GetComponentsInChildren<PopupClose>())
			{
				popupClose.popupParent = this;
			}

			PopupMask.colorTint = maskColor1;
			if (PopupMask.autoCheckUp)	PopupMask.autoCheckUp = false;
			++PopupMask.popupCount;


			if (_popup.GetComponentInChildren<ClientBehaviour>() != null)
			{
				Singleton<ClientSocket>.instance.preparing = true;
				popupFinishOwner = activeMonoBehaviour;
				popupFinishRoutine = PopupFinish();
				popupFinishOwner.StartCoroutine(popupFinishRoutine);
			}

			if (autoClose && touchClose)	activeMonoBehaviour.StartCoroutine(OnUpdate());
		}
		else
		{
			ClosePopup();
		}
		if (isOpenInterval)
     	{
			yield return new WaitForSeconds(1f);
        }
		mIntervalTime = -1;

	}

	IEnumerator PopupFinish()
	{
		yield return new WaitForSeconds(0.3f);
		Singleton<ClientSocket>.instance.preparing = false;
	}

	IEnumerator ResetBundle(Popup popupParent, bool dynamicLoading, string resourcePath)
	{
		while (_popupParent._popup == null)	yield return 1;
		while (popupParent._popup != null)	yield return 1;

		popupParent.resource.dynamicLoading = dynamicLoading;
		popupParent.resource.resourcePath = resourcePath;
	}

	public void ClosePopup()
	{
		if (_popup == null)	return;

		foreach (Animation animation in _popup.GetComponentsInChildren<Animation>())
		{
			animation.Stop();
			List<string> clipName = new List<string>();
			foreach(AnimationState state in animation)	clipName.Add(state.clip.name);
			foreach(string name in clipName)	animation.RemoveClip(name);
			animation.clip = null;
		}

		if (popupFinishRoutine != null && popupFinishOwner != null)	popupFinishOwner.StopCoroutine(popupFinishRoutine);
		popupFinishRoutine = null;
		popupFinishOwner = null;
		Singleton<ClientSocket>.instance.preparing = false;

		foreach (Popup popup in _popup.GetComponentsInChildren<Popup>())	popup.ClosePopup();

		if (animated && _popup.activeInHierarchy)
			activeMonoBehaviour.StartCoroutine(CloseAnimation(_popup, resource.resourcePath));
		else
			activeMonoBehaviour.StartCoroutine(UnloadAfterDestroy(_popup, resource.resourcePath));

		_popup = null;

		--PopupMask.popupCount;
		PopupMask.autoCheckUp = checkMask;
	}

	IEnumerator UnloadAfterDestroy(GameObject popup, string resourcePath)
	{
		Destroy(popup);
		while (popup != null)	yield return 1;
		if (resource.dynamicLoading && resource.resourcePath == resourcePath)  resource.UnloadBundle();
	}

	IEnumerator CloseAnimation(GameObject popup, string resourcePath)
	{
		float duration = 0f;
		foreach (UITweener tween in popup.GetComponentsInChildren<UITweener>())
		{
			if (tween.tweenGroup != closeTweenGroup)	continue;
			tween.Play(true);
			duration = Mathf.Max(duration, tween.duration);
		}
        UpdateManager.AddDestroy(popup, duration);
		while (popup != null)	yield return 1;

		if (resource.dynamicLoading && resource.resourcePath == resourcePath)  resource.UnloadBundle();
	}
}
