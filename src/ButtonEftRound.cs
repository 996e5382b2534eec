/*
 * Runs an effect prefab around the rectangle of this widget's bounds. On enable, a coroutine
 * waits, measures the absolute widget bounds and asks AssetManager for the effect; OnLoadFinish
 * instantiates it, matches its layers and plays its TweenPosition along the top edge. EndPosition
 * measures again and plays the next edge, with this object set as the tween's eventReceiver.
 * Disabling or destroying the component destroys the effect.
 */
using UnityEngine;
using System.Collections;

public class ButtonEftRound : MonoBehaviour {

	/// <summary>
	/// Edge the next EndPosition plays: 0 top left-to-right, 1 right top-to-bottom, 2 bottom
	/// right-to-left, 3 left bottom-to-top.
	/// </summary>
	int CurStep=0;
	Bounds bounds;
	GameObject BtnEft=null;
	TweenPosition tp;
	void Start () {
	
	}

	void OnEnable()
	{

		if(BtnEft==null)
		{
			StartCoroutine(SetPosition());
		}

	}
	void OnDisable()
	{
		if(BtnEft!=null)
		{
			gameObject.GetComponent<ButtonEftRound>().enabled=false;
			Destroy(BtnEft);
		}
	}
	void OnDestroy()
	{

		if(BtnEft!=null)
		{
			gameObject.GetComponent<ButtonEftRound>().enabled=false;
			Destroy(BtnEft);
		}
	}
	System.Collections.IEnumerator SetPosition()
	{
		// An int yield waits one frame; enabled is then checked again in case the component was
		// turned off meanwhile.
		yield return 10;
		if(!enabled)
		{
			yield break;
		}
		bounds=NGUIMath.CalculateAbsoluteWidgetBounds(transform,false,false);
		AssetManager<GameObject>.instance.folder="EffectPrefab";
		AssetManager<GameObject>.instance.LoadAsset(this, "20140328_03", OnLoadFinish);
	}
	void OnLoadFinish(GameObject asset, params object[] args)
	{
		BtnEft=Instantiate(asset)as GameObject;
		foreach (var t in BtnEft.GetComponentsInChildren<Transform>()) {
			t.gameObject.layer=gameObject.layer;
		}
		tp=BtnEft.GetComponent<TweenPosition>();
		tp.eventReceiver=gameObject;
		tp.from.x=bounds.min.x;
		tp.from.y=bounds.max.y;
		// z is offset 0.01 toward negative z from the widget's own position.
		tp.from.z=transform.position.z-0.01f;
		tp.to.x=bounds.max.x;
		tp.to.y=bounds.max.y;
		tp.to.z=transform.position.z-0.01f;
		tp.Reset();
		tp.Play(true);
		CurStep=1;

	}
	void EndPosition()
	{
		// Bounds are measured again on each step so the path follows the widget if it has moved or
		// resized.
		bounds=NGUIMath.CalculateAbsoluteWidgetBounds(transform,false,false);

		if(CurStep==0)
		{
			tp.from.x=bounds.min.x;
			tp.from.y=bounds.max.y;
			
			tp.to.x=bounds.max.x;
			tp.to.y=bounds.max.y;
			tp.to.z=transform.position.z-0.01f;
			tp.Reset();
			tp.Play(true);
			CurStep=1;
		}
		else if(CurStep==1)
		{
			tp.from.x=bounds.max.x;
			tp.from.y=bounds.max.y;
			
			tp.to.x=bounds.max.x;
			tp.to.y=bounds.min.y;

			tp.to.z=transform.position.z-0.01f;
			tp.Reset();
			tp.Play(true);
			CurStep=2;
		}
		else if(CurStep==2)
		{
			tp.from.x=bounds.max.x;
			tp.from.y=bounds.min.y;

			tp.to.x=bounds.min.x;
			tp.to.y=bounds.min.y;
			tp.to.z=transform.position.z-0.01f;
			tp.Reset();
			tp.Play(true);
			CurStep=3;
		}
		else if(CurStep==3)
		{
			tp.from.x=bounds.min.x;
			tp.from.y=bounds.min.y;

			tp.to.x=bounds.min.x;
			tp.to.y=bounds.max.y;
			tp.to.z=transform.position.z-0.01f;
			tp.Reset();
			tp.Play(true);
			CurStep=0;
		}
	}
}
