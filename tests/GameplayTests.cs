/*
 * Runs single throws on a bare launcher field and checks how the engine moves the shot, the
 * marbles, the score and the lives. It also covers shared effect and timer state. A fixed number
 * of frames stands in for the time each effect needs.
 */
using UnityEngine;
using Xunit;

public class GameplayTests
{
	static Bille Marble(string _name)
	{
		return GameEngine.GetInstance().getBilles()[_name];
	}

	static ParticleSystem Fuse()
	{
		// The fuse's particles show whether the canon can fire: off while a shot moves, on once it
		// stops.
		return GameObject.Find("Terrain/Canons/P1/PtCanon/Canon/Cylinder/Meche").GetComponent<ParticleSystem>();
	}

	[Fact]
	public void TheCanonSwingsBetweenItsBoundsWhileEnabled()
	{
		Play.Launcher();
		Transform canon = GameObject.Find("Terrain/Canons/P1/PtCanon/Canon").transform;
		float max = 0, last = 0;
		for (int i = 0; i < 300; i++)
		{
			EngineLoop.RunFrame();
			// Euler angles come as 0..360, so anything over 180 is mapped to a negative swing
			// angle.
			last = canon.localEulerAngles.y > 180 ? canon.localEulerAngles.y - 360 : canon.localEulerAngles.y;
			max = Mathf.Max(max, last);
		}
		Assert.InRange(max, 74.9f, 75f);
		Assert.InRange(last, -75f, 0f);
	}

	[Fact]
	public void AHitTakesAPointAndBouncesTheShotBackIntoThePitWhereALifeIsLost()
	{
		GameControllerArcade controller = Play.Launcher(("Bille_classic3_1_2", 0.5f, 20));
		Play.Fire();
		Assert.False(Fuse().enableEmission);
		EngineLoop.RunFrames(30);
		// The hit takes one point off the marble, and its number texture changes to match.
		Assert.Equal(1, Marble("Bille_classic3_1_2").getNumber());
		Assert.Equal("chiffre_1_64", GameObject.Find("/Bille_classic3_1_2/bille").renderer.materials[2].mainTexture.name);
		Assert.True(GameEngine.GetInstance().getMovingBilleSpeed().z < 0);
		// The number that a two-player replay's result gives is kept and shown.
		Marble("Bille_classic3_1_2").copyFrom(new VirtualBille("result", 4, 0.5f, 20, 3, 3, TypeBille.CLASSIQUE_3));
		// copyFrom takes the result marble's number and updates the texture too.
		Assert.Equal(3, Marble("Bille_classic3_1_2").getNumber());
		Assert.Equal("chiffre_3_64", GameObject.Find("/Bille_classic3_1_2/bille").renderer.materials[2].mainTexture.name);

		EngineLoop.RunFrames(60);
		// The shot bounced back into the pit, so one of the three lives is lost.
		Assert.Equal(2, controller.getNbVies());
		Assert.False(GameEngine.GetInstance().isBilleMoving());
		Assert.True(Fuse().enableEmission);
	}

	[Fact]
	public void TwoMarblesBurstInOneThrowScoreTheirPointsPlusFiveForTheCombo()
	{
		GameControllerArcade controller = Play.Launcher(("Bille_classic3_1_1", -1.75f, 20), ("Bille_classic3_2_1", 2.65f, 20));
		Play.Fire();
		EngineLoop.RunFrames(40);
		// Two marbles of one point each plus five for the combo: 1 + 1 + 5 = 7.
		Assert.Equal(7, controller.getScore());
		Assert.Equal(2, controller.getProgress());
		Assert.Null(GameObject.Find("/Bille_classic3_1_1"));
		Assert.Null(GameObject.Find("/Bille_classic3_2_1"));
	}

	[Fact]
	public void ASlowMarbleStopsGrowsUntilItTouchesAndStaysAsTheCanonComesBack()
	{
		Play.Launcher(("Bille_classic3_1_1", -14, 58));
		Play.Fire();
		EngineLoop.RunFrames(170);
		// The fired shot itself becomes the marble Bille_1 once it stops.
		GameObject marble = GameObject.Find("/Bille_1");
		Assert.InRange(marble.transform.position.z, 45f, 52f);
		// It grows until it reaches the top wall, 60 - z from its centre.
		Assert.InRange(marble.transform.localScale.x, 2 * (60 - marble.transform.position.z) - 0.1f, 2 * (60 - marble.transform.position.z) + 0.1f);
		// The grown shot stays on the field as a marble.
		Assert.True(GameEngine.GetInstance().getBilles().ContainsKey("Bille_1"));
		Assert.False(GameEngine.GetInstance().isBilleMoving());
		Assert.True(Fuse().enableEmission);
	}

	[Fact]
	public void ABonusFromTheSKeyIsCollectedByAShotOrMissedAfterEightSeconds()
	{
		GameControllerArcade controller = Play.Launcher(("Bille_classic3_1_1", -14, 58));
		Input.PressKey(KeyCode.S);
		EngineLoop.RunFrames(200);
		// Picks the bonus that the S key spawned, skipping the one named Bonus_1.
		BonusTrigger bonus = System.Array.Find(Object.FindObjectsOfType<BonusTrigger>(), b => b.name != "Bonus_1");
		Play.Fire();
		// Moved 12 units along the shot's path so the moving shot runs through it.
		bonus.transform.position = GameObject.Find("/Bille_1").transform.position + GameEngine.GetInstance().getMovingBilleSpeed().normalized * 12;
		EngineLoop.RunFrames(40);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(bonus == null);
		Assert.Equal(1, controller.getScore());

		Input.PressKey(KeyCode.S);
		EngineLoop.RunFrames(200 + 400);
		Assert.Equal(1, Play.Field<int>(controller, "__bonusMissed"));
		// The second bonus, never touched, expires and counts as missed; one trigger remains.
		Assert.Single(Object.FindObjectsOfType<BonusTrigger>());
	}

	[Fact]
	public void ReachingTheObjectiveEndsTheLevelAfterTheTimer()
	{
		// Three marbles in a line near the centre, so three straight throws burst them all.
		GameControllerArcade controller = Play.Launcher(("Bille_classic3_1_1", 0.4f, 14), ("Bille_classic3_2_1", 0.8f, 26), ("Bille_classic3_3_1", 1.2f, 38));
		ArcadeModeManager manager = Play.Field<ArcadeModeManager>(controller, "__arcadeManager");
		for (int i = 0; i < 3; i++)
		{
			Play.Fire();
			// Each throw runs until its shot stops, so the next Fire is accepted.
			while (GameEngine.GetInstance().isBilleMoving())
				EngineLoop.RunFrame();
		}
		EngineLoop.RunFrames(30);
		Assert.Equal(3, controller.getProgress());
		// The level timer's end has moved the manager on to level 2.
		Assert.Equal("arcade_level_2", manager.getCurrentLevel().getSceneName());
	}

	[Fact]
	public void AResetFinishesEveryEffectEvenWhenACallbackAddsOne()
	{
		EffectsManager effects = new EffectsManager();
		int calls = 0;
		// The first callback adds a second effect while it runs; that one must not run, which
		// would make calls 11.
		effects.addEffect(new Effect(null, null), 1, e => { calls++; effects.addEffect(new Effect(null, null), 1, f => calls += 10); });
		effects.reinit();
		// Well past the one-second duration, so anything left pending would run here.
		effects.update(Time.time + 2);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void AnEarlierControllerLeftToTheCollectorLeavesTheSharedLevelTimerBound()
	{
		Play.Launcher();
		GameControllerArcade controller = Play.Launcher();
		// The first controller is unreachable now, and collecting it must not unbind the static
		// timer that the second controller uses.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		Timer timer = (Timer)typeof(GameControllerArcade).GetField("DESTROY_TIMER", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.NotNull(timer.callback);
		// Keeps the second controller alive until after the check.
		System.GC.KeepAlive(controller);
	}
}
