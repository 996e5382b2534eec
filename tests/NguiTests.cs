using UnityEngine;
using Xunit;

// The NGUI replacement's working parts the screens rest on: tweens that run on the frame clock and call back,
// a tap reaching a button's target, a grid laying out its children.
[Collection("engine")]
public class NguiTests
{
	public class Receiver : MonoBehaviour
	{
		public int calls;
		public object arg;
		public void OnDone(object a) { calls++; arg = a; }
	}

	[Fact]
	public void TweenPositionRunsOverFramesThenCallsBack()
	{
		Host.Reset();
		var go = new GameObject("moving");
		var rx = new GameObject("rx").AddComponent<Receiver>();
		int finished = 0;
		TweenPosition tp = TweenPosition.Begin(go, 1f, new Vector3(100f, 0f, 0f));
		tp.onFinished = t => finished++;
		tp.eventReceiver = rx.gameObject;
		tp.callWhenFinished = "OnDone";

		Host.Run(0.5f);
		float x = go.transform.localPosition.x;
		Assert.InRange(x, 30f, 70f);
		Assert.Equal(0, finished);
		Assert.True(tp.enabled);

		Host.Run(0.6f);
		Assert.Equal(100f, go.transform.localPosition.x, 3);
		Assert.Equal(1, finished);
		Assert.Equal(1, rx.calls);
		Assert.Same(tp, rx.arg);
		Assert.False(tp.enabled);

		// Played back from the end it returns to where it started.
		tp.Play(false);
		Host.Run(1.1f);
		Assert.Equal(0f, go.transform.localPosition.x, 3);
		Assert.Equal(2, finished);
	}

	[Fact]
	public void TapReachesButtonMessageTargetUnlessButtonIsOff()
	{
		Host.Reset();
		var rx = new GameObject("state").AddComponent<Receiver>();
		var btn = new GameObject("BtnOk");
		var msg = btn.AddComponent<UIButtonMessage>();
		msg.target = rx.gameObject;
		msg.functionName = "OnDone";

		UICamera.Tap(btn);
		Assert.Equal(1, rx.calls);
		Assert.Same(btn, rx.arg);
		Assert.Same(btn, UICamera.selectedObject);

		btn.AddComponent<UIButton>().isEnabled = false;
		UICamera.Tap(btn);
		Assert.Equal(1, rx.calls);

		// With no target the message goes to the button's own object.
		var self = new GameObject("self");
		var own = self.AddComponent<Receiver>();
		var m2 = self.AddComponent<UIButtonMessage>();
		m2.functionName = "OnDone";
		UICamera.Tap(self);
		Assert.Equal(1, own.calls);
	}

	[Fact]
	public void GridLaysOutActiveChildrenByCellSortedByName()
	{
		Host.Reset();
		var root = new GameObject("grid");
		foreach (string n in new[] { "c", "a", "hidden", "b" })
			new GameObject(n).transform.parent = root.transform;
		root.transform.Find("hidden").gameObject.SetActive(false);
		var grid = root.AddComponent<UIGrid>();
		grid.cellWidth = 100f;
		grid.cellHeight = 50f;
		grid.maxPerLine = 2;
		grid.sorted = true;

		grid.Reposition();

		Assert.Equal(new Vector3(0f, 0f, 0f), root.transform.Find("a").localPosition);
		Assert.Equal(new Vector3(100f, 0f, 0f), root.transform.Find("b").localPosition);
		Assert.Equal(new Vector3(0f, -50f, 0f), root.transform.Find("c").localPosition);
	}
}
