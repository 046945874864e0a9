/*
 * Checks start-up bookkeeping (launch count, rating flag, language), the Home screen's timed
 * prompts and the tween-driven blinker, each on a freshly booted game.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BootTests
{
	static PlayMakerFSM MainFSM()
	{
		return GameObject.Find("Main").GetComponent<PlayMakerFSM>();
	}

	static GameObject Screen(string _name)
	{
		return Boot.root.transform.Find(_name).gameObject;
	}

	[Fact]
	public void BootCountsTheLaunchesAndTakesTheSystemLanguage()
	{
		PlayerPrefs.DeleteAll();
		Play.Boot();
		// The first launch is counted as "0", so three boots leave "2".
		Assert.Equal(new[] { "end_boot", "show_home" }, MainFSM().receivedEvents);
		Assert.Equal("0", PlayerPrefs.GetString("nb_show"));
		Assert.Equal("0", PlayerPrefs.GetString("note"));
		Assert.Equal("en", Localization.instance.currentLanguage);
		Play.Boot();
		Play.Boot();
		Assert.Equal("2", PlayerPrefs.GetString("nb_show"));

		System.Environment.SetEnvironmentVariable("UNITY_LANGUAGE", "French");
		try
		{
			Play.Boot();
		}
		finally
		{
			// Reset in finally so later boots in other tests take English again.
			System.Environment.SetEnvironmentVariable("UNITY_LANGUAGE", null);
		}
		Screen("Home").SetActive(true);
		Screen("Home").SendMessage("show");
		Assert.Equal("Tir aux bulles", Screen("Home").GetComponent<HomeUICtrl>().title.GetComponent<UILabel>().text);
	}

	[Fact]
	public void AutoHelpShowsHelpFirstThenTheRatingPopupFromTheThirdLaunchThenAnAdEveryFifthVisit()
	{
		PlayerPrefs.DeleteAll();
		Play.Boot();
		GameObject home = Screen("Home");
		home.SetActive(true);
		home.SendMessage("autoHelp");
		// The first two events are the boot's own; the third shows help on a first visit and marks
		// Home as seen.
		Assert.Equal("show_help", MainFSM().receivedEvents[2]);
		Assert.Equal("1", PlayerPrefs.GetString("Home"));

		Play.Boot();
		Play.Boot();
		Play.Boot();
		home = Screen("Home");
		home.SetActive(true);
		List<string> calls = new List<string>();
		System.Action<string, string, object[]> java = AndroidJavaClass.javaSide;
		// Wraps the existing Java-side hook, so calls still go through while their method names
		// are recorded.
		AndroidJavaClass.javaSide = (c, m, a) => { calls.Add(m); java(c, m, a); };
		Assert.False(Screen("PopupNote").activeSelf);
		home.SendMessage("autoHelp");
		// After the fourth launch, the rating popup opens instead of help.
		Assert.True(Screen("PopupNote").activeSelf);
		Assert.DoesNotContain("open", calls);

		// With the rating answered and five launches counted, four more visits show nothing and
		// the fifth opens an ad.
		PlayerPrefs.SetString("note", "1");
		PlayerPrefs.SetString("nb_show", "4");
		for (int i = 0; i < 4; i++)
			home.SendMessage("autoHelp");
		Assert.DoesNotContain("open", calls);
		home.SendMessage("autoHelp");
		Assert.Single(calls, "open");
	}

	[Fact]
	public void ATweenCallsItsReceiverWhenItEndsSoABlinkerFadesInAndOutThenHides()
	{
		EngineLoop.Reset();
		GameObject go = new GameObject("blink");
		// Kept inactive while the components are added, so the blinker starts only on activation
		// with its settings in place.
		go.SetActive(false);
		UILabel label = go.AddComponent<UILabel>();
		UISmoothBlink blink = go.AddComponent<UISmoothBlink>();
		blink.timeFade = 0.2f;
		blink.nbBlink = 2;
		go.SetActive(true);
		List<float> alphas = new List<float>();
		for (int i = 0; i < 50 && go.activeSelf; i++)
		{
			EngineLoop.RunFrame();
			alphas.Add(label.alpha);
		}
		// Two fades in and two out, 0.2 s each way, then the blinker hides.
		Assert.Equal(new[] { 1f, 0f, 1f, 0f }, new[] { alphas[9], alphas[19], alphas[29], alphas[39] });
		Assert.False(go.activeSelf);
	}
}
