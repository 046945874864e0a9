/*
 * Tests for UI relays, a snapping scroll list and a swipeable list row, built by hand on new
 * GameObjects. They are driven by sending OnPress, OnDrag and OnClick with SendMessage, with
 * EngineLoop frames between. The nested Calls component records every ping parameter in order, and
 * each test compares that record with the calls it expects. Objects that carry settings are built
 * inactive and activated once their fields are set, so their Awake and OnEnable see the values.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiTests
{
	/// <summary>Records what reaches its object: the relays' "ping" with its parameter.</summary>
	class Calls : MonoBehaviour
	{
		/// <summary>
		/// Holds each ping parameter in order; a message sent without a parameter adds null.
		/// </summary>
		public readonly List<string> got = new List<string>();

		void ping(string _param)
		{
			got.Add(_param);
		}
	}

	static GameObject Node(string _name, Transform _parent)
	{
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>
	/// Resets the engine loop before making the receiver, so each test starts from a fresh loop.
	/// </summary>
	static Calls Receiver()
	{
		EngineLoop.Reset();
		return new GameObject("receiver").AddComponent<Calls>();
	}

	[Fact]
	public void EachUISendMessageFiresOnceOnItsTrigger()
	{
		Calls calls = Receiver();
		List<string> fired = new List<string>();
		// Each relay's parameter equals its trigger, so the recorded string tells which relay
		// fired; the empty trigger is the default case.
		foreach (string trigger in new[] { "", "OnClick", "OnPressTrue", "OnRelease", "OnDrag" })
		{
			UISendMessage relay = new GameObject("button").AddComponent<UISendMessage>();
			relay.target = calls.gameObject;
			relay.function = "ping";
			relay.param = trigger;
			relay.trigger = trigger;
			// Every relay gets the same four messages in the same order; fired keeps only the
			// first entry a message adds.
			foreach ((string message, object value) in new (string, object)[] { ("OnPress", true), ("OnDrag", new Vector2(0, 5)), ("OnPress", false), ("OnClick", null) })
			{
				int before = calls.got.Count;
				relay.SendMessage(message, value);
				if (calls.got.Count > before)
					fired.Add(calls.got[before] + " on " + message + (value is bool down ? " " + down : ""));
			}
		}
		// The relay with the empty trigger fires on OnClick like the OnClick one, and each relay
		// fires exactly once across the four messages.
		Assert.Equal(new[] { " on OnClick", "OnClick on OnClick", "OnPressTrue on OnPress True", "OnRelease on OnPress False", "OnDrag on OnDrag" }, fired);
	}

	[Fact]
	public void TheDelayedTheDestroyedAndTheBackRelaysFireOnce()
	{
		Calls calls = Receiver();
		GameObject go = new GameObject("relays");
		go.SetActive(false);
		AutoSendMessage auto = go.AddComponent<AutoSendMessage>();
		auto.delay = 0.1f;
		auto.message = "ping";
		auto.target = calls.gameObject;
		OnDestroySendMessage onDestroy = go.AddComponent<OnDestroySendMessage>();
		onDestroy.target = calls.gameObject;
		onDestroy.message = "ping";
		onDestroy.action = () => calls.got.Add("action");
		go.SetActive(true);
		// Five frames fall short of the 0.1 delay and 25 pass it.
		EngineLoop.RunFrames(5);
		Assert.Empty(calls.got);
		EngineLoop.RunFrames(20);
		Assert.Single(calls.got);
		Object.Destroy(go);
		EngineLoop.RunFrame();
		// The delayed relay sent ping without a parameter, then the destroyed one sent its own
		// null before its action ran.
		Assert.Equal(new string[] { null, null, "action" }, calls.got);

		// The back button sends onEscape to every controller under its root, on press only.
		GameObject root = new GameObject("popups");
		PlayMakerFSM help = Node("help", root.transform).AddComponent<PopupHelpUICtrl>().getFSM();
		PlayMakerFSM note = Node("note", root.transform).AddComponent<PopupStandardUICtrl>().getFSM();
		BackButton back = Node("back", root.transform).AddComponent<BackButton>();
		back.root = root;
		back.SendMessage("OnPress", true);
		back.SendMessage("OnPress", false);
		// Only the press down reaches the controllers: each FSM received close once.
		Assert.Equal(new[] { "close" }, help.receivedEvents);
		Assert.Equal(new[] { "close" }, note.receivedEvents);
	}

	[Fact]
	public void TheScrollListSnapsForwardPastAThirdOfABlockAndBackPastSevenTenths()
	{
		EngineLoop.Reset();
		GameObject list = new GameObject("list");
		list.SetActive(false);
		UITouchScrollList scroll = list.AddComponent<UITouchScrollList>();
		Transform target = Node("target", list.transform).transform;
		// The list starts offset: each block snaps at that offset.
		target.localPosition = new Vector3(50, 0, 0);
		scroll.target = target.gameObject;
		scroll.overallWidth = 300;
		scroll.blocWidth = 100;
		scroll.repositionTime = 0.1f;
		list.SetActive(true);
		EngineLoop.RunFrame();
		List<float> xs = new List<float>();
		// From 50, a drag of -25 stays under a third of a block and snaps back, and -35 goes on to
		// -50. From -50, +65 falls short of seven tenths and comes back, and +75 returns to 50.
		// The last drag reaches -200, past the third block, and stops at -150.
		foreach (float drag in new[] { -25f, -35f, 65f, 75f, -250f })
		{
			target.localPosition = target.localPosition + new Vector3(drag, 0, 0);
			list.SendMessage("OnPress", false);
			EngineLoop.RunFrames(10);
			xs.Add(target.localPosition.x);
		}
		Assert.Equal(new[] { 50f, -50f, -50f, 50f, -150f }, xs);
	}

	/// <summary>A row of the games list as its prefab holds it: it drags the panel above it, and its touch
	/// entry sends "click" and "delete" to the receiver.</summary>
	static UITouchListEntry Row(Calls _calls)
	{
		GameObject panel = new GameObject("panel");
		panel.SetActive(false);
		UIDraggablePanel drag = panel.AddComponent<UIDraggablePanel>();
		GameObject row = Node("row", panel.transform);
		UIDragPanelContents contents = row.AddComponent<UIDragPanelContents>();
		contents.draggablePanel = drag;
		UITouchListEntry entry = row.AddComponent<UITouchListEntry>();
		// Click, hold-delay and swipe limits for the gestures in the last test.
		entry.dtClick = 0.3f;
		entry.delay = 0.2f;
		entry.maxXMoveForClick = 20;
		entry.minXMoveForDelete = 100;
		entry.scroll = contents;
		entry.container = drag;
		entry.backgroundColor = Node("Background", row.transform).AddComponent<UISprite>();
		entry.deleteObjectIcons = new GameObject[0];
		entry.targetOnClick = entry.targetOnDelete = _calls.gameObject;
		entry.callOnClick = entry.callOnDelete = "ping";
		entry.parameterOnClick = "click";
		entry.parameterOnDelete = "delete";
		panel.SetActive(true);
		EngineLoop.RunFrame();
		return entry;
	}

	/// <summary>Press, hold for some frames, drag, release, and let the row settle; its x then.</summary>
	static float Gesture(UITouchListEntry _row, int _held, params Vector2[] _drags)
	{
		_row.SendMessage("OnPress", true);
		EngineLoop.RunFrames(_held);
		foreach (Vector2 drag in _drags)
			_row.SendMessage("OnDrag", drag);
		_row.SendMessage("OnPress", false);
		EngineLoop.RunFrames(20);
		return _row.transform.localPosition.x;
	}

	[Fact]
	public void ARowTapsOnAQuickPressScrollsOnAFlickSpringsBackOnAShortSwipeAndGoesOnALongOne()
	{
		Calls calls = Receiver();
		UITouchListEntry row = Row(calls);
		// A five-frame press with no drag is a tap: the row stays at 0 and sends click.
		Assert.Equal(0f, Gesture(row, 5));
		Assert.Equal(new[] { "click" }, calls.got);

		// A quick vertical flick scrolls the list and is no tap.
		Assert.Equal(0f, Gesture(row, 2, new Vector2(0, 20), new Vector2(0, 20)));
		Assert.Equal(40f, row.container.transform.localPosition.y);
		Assert.Single(calls.got);

		// Held past the delay the row follows the finger sideways: short of the limit it comes back.
		Assert.Equal(0f, Gesture(row, 15, new Vector2(-30, 0), new Vector2(-30, 0)));
		Assert.Single(calls.got);

		// With the 100 limit passed after three drags of -60, the row goes to -780, sends delete,
		// and the panel keeps the 40 of the earlier flick.
		Assert.Equal(-780f, Gesture(row, 15, new Vector2(-60, 0), new Vector2(-60, 0), new Vector2(-60, 0)));
		Assert.Equal(new[] { "click", "delete" }, calls.got);
		Assert.Equal(40f, row.container.transform.localPosition.y);
	}
}
