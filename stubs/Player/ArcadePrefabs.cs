// Stand-in for the prefabs of the arcade screen's notices (`notif`, `bbdozer` under Resources), and for what
// the inspector set on that screen beyond plain objects: the last-life blinker, lit slots and five marble buttons.
using UnityEngine;

public static class ArcadePrefabs
{
	/// <summary>Seconds a notice stays on screen before it destroys itself.</summary>
	public const float NoticeLife = 1f;

	public static void Build()
	{
		EngineLoop.BeginAssets();
		Resources.Register("notif", Notice("notif"));
		Resources.Register("bbdozer", Notice("bbdozer"));
		EngineLoop.EndAssets();

		Transform arcade = Boot.root.transform.Find("Arcade");
		GameObject lastLife = arcade.Find("lastLife").gameObject;
		lastLife.AddComponent<UISprite>();
		UISmoothBlink blink = lastLife.GetComponent<UISmoothBlink>();
		blink.timeFade = 0.25f;
		blink.nbBlink = 1000;
		lastLife.SetActive(false);

		for (int i = 1; i <= 3; i++)
			arcade.Find("bonus_" + i).gameObject.AddComponent<ButtonColour>();
		// The marble buttons in setBubble's order: 3, 5, 7, 3_ret, bombe.
		ArcadeGameUICtrl screen = arcade.GetComponent<ArcadeGameUICtrl>();
		screen.bubbles = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			Transform button = arcade.Find("bubbles_" + (i + 1)) ?? new GameObject("bubbles_" + (i + 1)).transform;
			button.parent = arcade;
			button.gameObject.AddComponent<UISprite>();
			button.gameObject.AddComponent<ButtonColour>();
			screen.bubbles[i] = button.gameObject;
		}
	}

	/// <summary>A notice: a root that fades and then destroys itself, and its label.</summary>
	static GameObject Notice(string _name)
	{
		GameObject notice = new GameObject(_name);
		notice.AddComponent<Notice>();
		GameObject label = new GameObject("Label");
		label.transform.parent = notice.transform;
		label.AddComponent<UILabel>();
		return notice;
	}
}

/// <summary>The notice prefab's animation: after its time it fades out and destroys itself.</summary>
public class Notice : MonoBehaviour
{
	void Start()
	{
		TweenAlpha fade = gameObject.AddComponent<TweenAlpha>();
		fade.from = 1f;
		fade.to = 0f;
		fade.delay = ArcadePrefabs.NoticeLife * 0.5f;
		fade.duration = ArcadePrefabs.NoticeLife * 0.5f;
		Destroy(gameObject, ArcadePrefabs.NoticeLife);
	}
}

/// <summary>The NGUI button colour set on the bonus slots and the marble buttons: a press or an
/// activation lights the sprite, a release or a deactivation puts it back to white.</summary>
public class ButtonColour : MonoBehaviour
{
	void OnPress(bool _on)
	{
		GetComponent<UISprite>().color = _on ? EnvConstants.YELLOW_COLOR : Color.white;
	}

	void OnActivate(bool _on)
	{
		OnPress(_on);
	}
}
