/*
 * Each test loads the launcher level with Play.Launcher and places one set piece with
 * SetPieces.Place. It switches sound on and fires the marble with a space press, then steps the
 * engine a fixed number of frames. It then checks the piece, the marble's speed, or which clips
 * the SoundsManager's audio sources hold. Frame counts add up within a test, so each check depends
 * on the marble's travel time to the piece and on every earlier RunFrames. Play.Field reads
 * private fields by name through reflection, so renaming one fails only at run time.
 */
using UnityEngine;
using Xunit;

/// <summary>Each level set piece placed on the launcher's level, in the path of a marble fired straight up.</summary>
public class SetPieceTests
{
	/// <summary>
	/// The floats in _at go straight to SetPieces.Place as x, z pairs; the portal door takes a
	/// second pair for its twin. Sound is switched on before the fire, so a hit's clip is on a
	/// source when Played looks.
	/// </summary>
	static GameObject PlaceAndFire(string _name, params float[] _at)
	{
		GameObject piece = SetPieces.Place(_name, _at);
		SoundsManager.instance.useSound(true);
		Play.Fire();
		return piece;
	}

	/// <summary>
	/// True when any AudioSource under /SoundsManager holds a clip of that name; it does not tell
	/// when the clip was set.
	/// </summary>
	static bool Played(string _clip)
	{
		return System.Array.Exists(GameObject.Find("/SoundsManager").GetComponentsInChildren<AudioSource>(), s => s.clip.name == _clip);
	}

	/// <summary>
	/// A negative z means the marble is coming back down toward the canon after a bounce.
	/// </summary>
	static Vector3 Speed()
	{
		return GameEngine.GetInstance().getMovingBilleSpeed();
	}

	[Fact]
	public void TheMoverGoesBackAndForthBetweenItsBoundsAndTheMarbleBouncesOffIt()
	{
		Play.Launcher();
		Transform pong = PlaceAndFire("Pong", 0.5f, 14).transform;
		EngineLoop.RunFrames(16);
		// Sixteen frames after the fire the marble has bounced off the mover placed at z 14, and
		// the mover has passed z 15.
		Assert.True(Speed().z < 0);
		Assert.True(pong.position.z > 15);
		EngineLoop.RunFrames(20);
		// Twenty frames later the mover has turned back, with its private direction at -1, and
		// lies between z 16 and 17.
		Assert.Equal(-1, Play.Field<int>(pong.GetComponent<Pong>(), "direction"));
		Assert.InRange(pong.position.z, 16f, 17f);
	}

	[Fact]
	public void ThePacManLooksTheWayItMoves()
	{
		Play.Launcher();
		GameObject pacman = PlaceAndFire("PacManEnemy", 0.5f, 16);
		Transform eyes = pacman.GetComponent<PacManEnemy>().eyes.transform;
		EngineLoop.RunFrames(20);
		Assert.True(Speed().z < 0);
		// The eyes sit at local z 0.2, then at -0.2 twelve frames later, after the marble's
		// bounce.
		Assert.Equal(0.2f, eyes.localPosition.z);
		EngineLoop.RunFrames(12);
		Assert.Equal(-0.2f, eyes.localPosition.z);
	}

	/// <summary>
	/// A null third value means the hit piece hides its renderer; otherwise its first material must
	/// show that texture.
	/// </summary>
	[Theory]
	[InlineData("Pacmanbonus", "pacman_bonus", null)]
	[InlineData("SonicCoins", "sonic_coin", null)]
	[InlineData("SpaceInvaders", "invader_hit", "invader_hit")]
	public void APickupVanishesWithItsSound(string _name, string _clip, string _hitLook)
	{
		Play.Launcher();
		GameObject piece = PlaceAndFire(_name, 0.5f, 14);
		EngineLoop.RunFrames(17);
		Assert.Equal("destroyed", piece.tag);
		Assert.False(piece.collider.enabled);
		Assert.True(Played(_clip));
		if (_hitLook == null)
			Assert.False(piece.renderer.enabled);
		else
			Assert.Equal(_hitLook, piece.renderer.materials[0].mainTexture.name);
		EngineLoop.RunFrames(12);
		// The piece is destroyed twelve frames later; Unity's overloaded == reports a destroyed
		// object as null, so Assert.Null on the reference would not pass.
		Assert.True(piece == null);
	}

	[Fact]
	public void TheBlockHitFromBelowPopsItsCoinsOutOfItsTopAndBack()
	{
		Play.Launcher();
		GameObject block = PlaceAndFire("MarioBlock", 0.5f, 14);
		Transform coins = block.GetComponent<MarioBlock>().coins.transform;
		EngineLoop.RunFrames(15 + 18);
		Assert.True(Played("mario_coins"));
		// After 33 frames in all the coins have risen past z 18; 22 frames later they are back at
		// the block's z 14 and the private poping flag is cleared.
		Assert.True(coins.position.z > 18);
		EngineLoop.RunFrames(22);
		Assert.Equal(14f, coins.position.z, 2);
		Assert.False(Play.Field<bool>(block.GetComponent<MarioBlock>(), "poping"));
	}

	[Fact]
	public void TheCarWorsensWithEachHitThrowsDebrisThatFadeAndGoAndIsWreckedAtTheTenth()
	{
		Play.Launcher();
		GameObject car = PlaceAndFire("StreetFighterCar", 0.5f, 14);
		StreetFighterCar script = car.GetComponent<StreetFighterCar>();
		EngineLoop.RunFrames(16);
		Assert.True(Played("car_hit"));
		Assert.Equal("car_1", script.carrosserie.renderer.material.mainTexture.name);
		StreetFighterDebrit[] debris = car.GetComponentsInChildren<StreetFighterDebrit>();
		Assert.Equal(5, debris.Length);
		EngineLoop.RunFrames(36);
		// The five debris of the first hit are all destroyed 36 frames later.
		Assert.All(debris, d => Assert.True(d == null));

		car.SendMessage("hit", Vector3.forward);
		car.SendMessage("hit", Vector3.forward);
		Assert.Equal("car_2", script.carrosserie.renderer.material.mainTexture.name);
		// One hit from the marble, two here and seven more make ten, the count at which the car is
		// wrecked.
		for (int i = 0; i < 7; i++)
			car.SendMessage("hit", Vector3.forward);
		EngineLoop.RunFrame();
		Assert.Equal("car_dead", script.carrosserie.renderer.material.mainTexture.name);
		Assert.True(script.structure == null);
		Assert.True(script.water.activeSelf && script.water2.activeSelf);
	}

	[Fact]
	public void ThePokeballTakesAPointOffAStaticMarbleUnderItsThunderNeverOffTheOneInFlight()
	{
		Play.Launcher(("Bille_classic3_1_2", -10, 50), ("Bille_classic3_2_2", 10, 50));
		PlaceAndFire("PokeballPika", 0.5f, 14);
		// A draw that falls on the last static marble, which a bound one lower never reached.
		Random.seed = 2;
		EngineLoop.RunFrames(14);
		Assert.True(Played("pika_scream"));
		// The thunder falls on the marble at x 10, which reads 1; the one at x -10 keeps 2, and
		// Bille_1, the marble in flight, keeps 3.
		Assert.Equal(2, GameEngine.GetInstance().getBilles()["Bille_classic3_1_2"].getNumber());
		Assert.Equal(1, GameEngine.GetInstance().getBilles()["Bille_classic3_2_2"].getNumber());
		Assert.Equal(3, GameEngine.GetInstance().getBilles()["Bille_1"].getNumber());
		Assert.Equal(new Vector3(10, 27, 50), GameObject.Find("/thunder(Clone)").transform.position);
	}

	[Fact]
	public void AMarbleThroughTheSlotMachineSpinsItsReelsToStopsLeftToRight()
	{
		Play.Launcher();
		SpinSlotMachine slot = PlaceAndFire("SpinSlotMachine", 0.5f, 14).GetComponent<SpinSlotMachine>();
		EngineLoop.RunFrames(14);
		float[] stops = Play.Field<float[]>(slot, "__stopTimes");
		for (int i = 0; i < 3; i++)
			Assert.InRange(stops[i], 2f + i, 3f + i);
		float start = slot.rouleaux[0].renderer.material.mainTextureOffset.y;
		EngineLoop.RunFrames(50);
		// Fifty frames later every reel's texture offset is one above reel 0's start, to three
		// places, and the reels still count as turning.
		Assert.All(slot.rouleaux, r => Assert.Equal(start + 1, r.renderer.material.mainTextureOffset.y, 3));
		Assert.True(Play.Field<bool>(slot, "__turning"));
	}

	[Fact]
	public void ADoorSendsTheMarbleOutOfItsPairWhichLetsItGoOn()
	{
		Play.Launcher();
		PortalDoor door = PlaceAndFire("PortalDoor", 0.5f, 12, -10, 20).GetComponent<PortalDoor>();
		EngineLoop.RunFrames(7);
		Transform marble = GameObject.Find("/Bille_1").transform;
		// Seven frames after the fire the marble is out of the pair at x -10, between z 20 and 21,
		// still heading up.
		Assert.Equal(-10f, marble.position.x, 1);
		Assert.InRange(marble.position.z, 20f, 21f);
		Assert.True(Speed().z > 0);
		EngineLoop.RunFrames(26);
		Assert.False(Play.Field<bool>(door.otherDoor, "portaling"));
		Assert.InRange(marble.position.z, 30f, 40f);
	}

	/// <summary>
	/// Each row gives the x and z at which the gate is placed.
	/// </summary>
	[Theory]
	[InlineData(0.5f, 14f)]
	[InlineData(6.1f, 28f)] // reached slowly, the marble stops during the door's pull
	public void TheTimeGateSwallowsTheMarbleAndTheCanonComesBackWithoutALifeLost(float _x, float _z)
	{
		GameControllerArcade controller = Play.Launcher();
		PlaceAndFire("ChronoTriggersDoor", _x, _z);
		bool played = false;
		// Played sees only each source's current clip, so it is polled every frame and kept with
		// |=; the first check comes before any frame.
		for (int i = 0; i < 300; i++, EngineLoop.RunFrame())
			played |= Played("chrono_door");
		Assert.True(played);
		Assert.Null(GameObject.Find("/Bille_1"));
		Assert.False(GameEngine.GetInstance().isBilleMoving());
		Assert.True(Play.Field<bool>(GameEngine.GetInstance(), "__canonEnabled"));
		// The marble is gone, nothing moves, the canon is enabled again and the controller still
		// reports 3 lives.
		Assert.Equal(3, controller.getNbVies());
	}

	[Fact]
	public void TheExplosionRipplesThroughItsNeighboursAndEachBubbleGoesAfterOneLoop()
	{
		Play.Launcher();
		Transform row = PlaceAndFire("BustAMoveExplosion", 0.5f, 14).transform;
		// Find returns null once a bubble is destroyed, so popped is only asked of bubbles still
		// there.
		System.Func<int, bool> popped = i => row.Find("bubble_" + i).GetComponent<AnimatedTexture>().enabled;
		EngineLoop.RunFrames(17);
		Assert.True(Played("bubble_explosion"));
		// At frame 17 only the middle bubble has popped; five frames later its two neighbours have
		// too.
		Assert.Equal(new[] { false, false, true, false, false }, new[] { popped(1), popped(2), popped(3), popped(4), popped(5) });
		EngineLoop.RunFrames(5);
		Assert.Equal(new[] { false, true, true, true, false }, new[] { popped(1), popped(2), popped(3), popped(4), popped(5) });
		Assert.Equal("explosion_2", row.Find("bubble_3").renderer.material.mainTexture.name);
		EngineLoop.RunFrames(15);
		// Fifteen frames on, the middle bubble is gone while bubble_2 is still on explosion_4.
		Assert.Null(row.Find("bubble_3"));
		Assert.Equal("explosion_4", row.Find("bubble_2").renderer.material.mainTexture.name);
	}

	[Fact]
	public void TheMarblePushesTheBodiesItMeetsAndATokenStopsInThePit()
	{
		Play.Launcher();
		GameObject roulette = PlaceAndFire("Roulette", 0.5f, 22);
		EngineLoop.RunFrames(12);
		// Placed behind the marble, which meets it on its way back from the roulette.
		GameObject token = SetPieces.Place("Jeton", 0.5f, 7);
		EngineLoop.RunFrames(14);
		Assert.True(roulette.rigidbody.velocity.z > 5);
		EngineLoop.RunFrames(12);
		Assert.True(token.rigidbody.velocity.z < -5);
		EngineLoop.RunFrames(26);
		// Thirty-eight frames after the token's kick its rigidbody is removed; it rests below z
		// 1.5 and stays put five frames later.
		Assert.Null(token.rigidbody);
		Vector3 stopped = token.transform.position;
		Assert.True(stopped.z < 1.5f);
		EngineLoop.RunFrames(5);
		Assert.Equal(stopped, token.transform.position);
	}
}
