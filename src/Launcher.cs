/*
 * Starts an arcade game session for testing. Start creates the game engine and an arcade
 * controller built from an inline level list. Update forwards input and handles debug keys, and
 * FixedUpdate steps the controller with the fixed time step.
 */
using UnityEngine;

/// <summary>
/// Launcher.
/// </summary>
public class Launcher : MonoBehaviour
{

	protected GameEngine __gameEngine;

	protected GameController __gameController;
	private AdventureModeManager aventureMgr;

	void Start()
	{
		__gameEngine = new GameEngine();

		// Each level names a scene and an objective. Every objective here is a score, with
		// objectifParam as its parameter.
		string testArcadeModeData = "<arcadeMode>" +
		"<level id='0' scene='arcade_level_1' objectifType='score' objectifParam='3'/>" +
		"<level id='1' scene='arcade_level_2' objectifType='score' objectifParam='3'/>" +
		"<level id='2' scene='arcade_level_3' objectifType='score' objectifParam='5'/>" +
		"<level id='3' scene='arcade_level_4' objectifType='score' objectifParam='3'/>" +
		"<level id='4' scene='arcade_level_5' objectifType='score' objectifParam='3'/>" +
		"<level id='5' scene='arcade_level_6' objectifType='score' objectifParam='3'/>" +
		"<level id='6' scene='arcade_level_7' objectifType='score' objectifParam='1'/>" +
		"<level id='7' scene='adventure_level_1_14' objectifType='score' objectifParam='3'/>" +
		"<level id='8' scene='arcade_level_9' objectifType='score' objectifParam='5'/>" +
		"<level id='9' scene='arcade_level_10' objectifType='score' objectifParam='10'/>" +
		"</arcadeMode>";
		__gameController = new GameControllerArcade(new ArcadeModeManager(testArcadeModeData));
	}

	protected void ok(object _result)
	{
		Debug.Log((string)_result);
	}

	void Awake()
	{

	}

	protected void greeConnected(bool _ok)
	{
		Debug.Log("greeConnected!");
	}

	void Update()
	{
		// Input is polled every frame so key-down events are caught, while simulation stays in
		// FixedUpdate.
		__gameController.manageInput();
		// S adds a bonus named after the current time, so each press gets a distinct name. The
		// cast holds because Start always builds an arcade controller.
		if (Input.GetKeyDown(KeyCode.S))
			((GameControllerArcade)__gameController).addBonus("Bonus" + Time.time, 0);
		// Only a GameControllerMulti has a replay state; the launcher's arcade controller has none.
		if (Input.GetKeyDown(KeyCode.G) && __gameController is GameControllerMulti)
			((GameControllerMulti)__gameController).toReplayState();
	}

	void FixedUpdate()
	{
		// The controller advances by the fixed physics step, not by frame time.
		__gameController.update(Time.fixedDeltaTime);
	}
	
	void OnGUI()
	{

	}

}
