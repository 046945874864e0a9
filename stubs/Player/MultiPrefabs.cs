// Stand-in for the two-player screen's prefabs (game list row, friend row, history row) and for the parts of
// the scenes around them: the scrolling tables of the Multi screen, the loading spinners' tweens, the buttons
// and checkboxes of its popups as the inspector links them, and each player's half of a two-player level.
using UnityEngine;

public static class MultiPrefabs
{
	/// <summary>Registers the prefabs that the two-player screens load from Resources, then sets up the
	/// tables and spinners of the boot scene's Multi screen and its popups, Main's spinner, the settings' checkboxes and the
	/// end-of-game buttons and add-friend box.</summary>
	public static void Build()
	{
		EngineLoop.BeginAssets();
		Resources.Register("gamelist_template", GameRow());
		Resources.Register("friendslist_template", FriendRow());
		Resources.Register("history_friends", HistoryRow());
		EngineLoop.EndAssets();
		MultiUICtrl multi = Boot.root.transform.Find("Multi").GetComponent<MultiUICtrl>();
		Scroll(multi.gameList, "games");
		Scroll(multi.friendsList, "friends");
		Spinner(multi.loading);
		Spinner(Boot.root.transform.Find("Main").GetComponent<MainUICtrl>().loading);
		PopupConfigUICtrl config = Boot.root.transform.Find("PopupConfig").GetComponent<PopupConfigUICtrl>();
		Spinner(config.loading);
		Switch(config.checkboxMusic, "switchMusic");
		Switch(config.checkboxSounds, "switchSounds");
		Switch(config.checkboxNotifs, "switchNotifs");
		Switch(config.checkboxPublic, "switchPublic");
		Spinner(Boot.root.transform.Find("PopupMultiLeadboard").GetComponent<PopupMultiLeadboardUICtrl>().loading);
		PopupEndOfGameUICtrl end = multi.popupEndOfGame;
		end.rematchsendMessage.target = end.quitsendMessage.target = end.gameObject;
		end.addFriendContainer.AddComponent<BoxCollider>();
		end.addFriendContainer.AddComponent<ActivateTween>();
	}

	/// <summary>A row of the games list: touched to open, swiped to delete; coloured background, delete
	/// icons, date, the mask of a cancelled game, the opponent's picture, play button, score and name.</summary>
	static GameObject GameRow()
	{
		GameObject row = new GameObject("gamelist_template");
		UITouchListEntry touch = row.AddComponent<UITouchListEntry>();
		touch.scroll = row.AddComponent<UIDragPanelContents>();
		touch.dtClick = 0.5f;
		touch.maxXMoveForClick = 20;
		touch.minXMoveForDelete = 150;
		touch.delay = 0.2f;
		touch.deleteColor = Color.red;
		touch.backgroundColor = Widget<UISlicedSprite>(row, "Background", new Vector3(440, 90, 1));
		touch.deleteObjectIcons = new[] { Widget<UISprite>(row, "DeleteLeft", new Vector3(40, 40, 1)).gameObject, Widget<UISprite>(row, "DeleteRight", new Vector3(40, 40, 1)).gameObject };
		Widget<UILabel>(row, "Date", new Vector3(20, 20, 1));
		Widget<UISprite>(row, "Hide", new Vector3(440, 90, 1));
		Picture(row);
		Widget<UISprite>(row, "Play", new Vector3(60, 60, 1));
		Widget<UILabel>(row, "Score", new Vector3(24, 24, 1));
		Widget<UILabel>(row, "User", new Vector3(30, 30, 1));
		return row;
	}

	/// <summary>A row of the friends list: the friend's picture and name; a click starts a game.</summary>
	static GameObject FriendRow()
	{
		GameObject row = new GameObject("friendslist_template");
		row.AddComponent<UIDragPanelContents>();
		row.AddComponent<UISendMessage>();
		Widget<UISlicedSprite>(row, "Background", new Vector3(440, 90, 1));
		Picture(row);
		Widget<UILabel>(row, "User", new Vector3(30, 30, 1));
		return row;
	}

	/// <summary>A row of the history: opponent's name, wins, defeats and picture.</summary>
	static GameObject HistoryRow()
	{
		GameObject row = new GameObject("history_friends");
		Widget<UILabel>(row, "Name", new Vector3(30, 30, 1));
		Widget<UILabel>(row, "Victory", new Vector3(30, 30, 1));
		Widget<UILabel>(row, "Defeat", new Vector3(30, 30, 1));
		Picture(row);
		return row;
	}

	/// <summary>A two-player level: each player's half of the field (Terrain/P1 at the bottom, Terrain/P2 at the
	/// top, shown by turns) holds the pit behind that player's canon, in place of the top wall.</summary>
	public static void Halves(Transform _terrain)
	{
		Transform pit = _terrain.Find("DeathTrigger");
		pit.parent = _terrain.Find("P1");
		GameObject top = (GameObject)Object.Instantiate(pit.gameObject);
		top.name = pit.name;
		top.transform.parent = _terrain.Find("P2");
		top.transform.position = new Vector3(0, 0, Scenes.FieldDepth + 1);
		top.transform.eulerAngles = new Vector3(0, -90, 0);
		Object.DestroyImmediate(_terrain.Find("Bords/Top").gameObject);
	}

	static T Widget<T>(GameObject _parent, string _name, Vector3 _size) where T : Component
	{
		return Scenes.Node(_name, _parent.transform, Vector3.zero, _size).AddComponent<T>();
	}

	static void Picture(GameObject _row)
	{
		UIUserPicture picture = Widget<UIUserPicture>(_row, "Photo", new Vector3(80, 80, 1));
		picture.gameObject.AddComponent<UITexture>();
		picture.shader = Shader.Find("Unlit/Transparent Colored");
	}

	/// <summary>A table laid out in a clipped panel that scrolls, as the list's parent is in the scene.</summary>
	static void Scroll(GameObject _table, string _panel)
	{
		GameObject panel = Scenes.Node(_panel, _table.transform.parent, Vector3.zero);
		panel.AddComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
		panel.AddComponent<UIDraggablePanel>();
		_table.transform.parent = panel.transform;
		_table.AddComponent<UITable>().sorted = true;
	}

	/// <summary>A settings checkbox tells the popup when it is switched.</summary>
	static void Switch(UICheckbox _checkbox, string _function)
	{
		_checkbox.eventReceiver = Boot.root.transform.Find("PopupConfig").gameObject;
		_checkbox.functionName = _function;
	}

	static void Spinner(GameObject _loading)
	{
		_loading.AddComponent<ActivateTween>();
		_loading.SetActive(false);
	}
}

/// <summary>The tween that OnActivate plays on a loading spinner or a box: shown on true, hidden again on false.</summary>
public class ActivateTween : MonoBehaviour
{
	void OnActivate(bool _on)
	{
		gameObject.SetActive(_on);
	}
}
