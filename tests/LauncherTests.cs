/*
 * Fires from the bare launcher scene. The assembly attribute below makes all tests run one at a
 * time, since they share statics, PlayerPrefs and environment variables.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LauncherTests
{
	[Fact]
	public void SpaceFiresAMarbleThatLeavesTheCanonAndCrossesTheField()
	{
		EngineLoop.Reset();
		Scenes.Launcher();
		EngineLoop.RunFrames(2);
		Assert.Null(GameObject.Find("/Bille_1"));

		Input.PressKey(KeyCode.Space);
		EngineLoop.RunFrame();
		GameObject marble = GameObject.Find("/Bille_1");
		Assert.NotNull(marble);
		Vector3 start = marble.transform.position;
		Vector3 tip = GameObject.Find("Terrain/Canons/P1/PtCanon/Canon/ExtremiteCanon").transform.position;
		// The new marble starts within one unit of the canon's tip.
		Assert.True((start - tip).magnitude < 1f);

		EngineLoop.RunFrames(20);
		// Twenty frames later it has moved more than five units up the field.
		Assert.True(marble.transform.position.z > start.z + 5f);
		// The launcher's scene has no error manager: an error is only logged.
		ErrorMgr.Show("error_network");
	}
}
