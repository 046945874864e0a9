/*
 * Builds the adventure-mode level selection screen. Start gives an inline XML description of three
 * worlds, each with sixteen levels, to an AdventureModeManager. loadProgression then clones one
 * world prefab per world and one level prefab per level under worldContainer. parseWorld and
 * parseLevel can be run again: they cache every created GameObject and the last display state they
 * applied, keyed by world id and by "world-level", so updateStars refreshes stars, colors and lock
 * markers in place instead of creating duplicates. Each unlocked level gets a UISendMessage that
 * calls open on click, which splits its "world_level" parameter and passes the manager to the game
 * controller before firing the state machine's "play" event. The remaining methods are small hooks
 * for music, scrolling, auto-centering and a one-time help screen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Derives from UIController, which supplies getFSM and the onEscape hook overridden below. The
/// public view fields are used without null checks, so they need to be assigned before Start runs.
/// </summary>
public class AdventureUICtrl : UIController
{	
	// GAME
	public AdventureGameUICtrl game;
	
	// VIEW COMPONENTS
	public UILocalize title;
	/// <summary>
	/// Assigned to every level's UIDragPanelContents in parseLevel, so a drag that starts on a
	/// level bubble scrolls this panel. resetScroll and cancelSpring also act on it.
	/// </summary>
	public UIDraggablePanel panelContainer;
	/// <summary>
	/// Parent of every world instance. It carries the UITable and UICenterOnChild used here, and it
	/// is the target of each level's OnRelease "updatePosition" message.
	/// </summary>
	public GameObject worldContainer;
	
	// COMPONENTS
	protected UITable	__worldTable;

	// DATAS
	protected AdventureModeManager __manager;

	// LEVELS STATES
	private Dictionary<string,GameObject>	__worlds;
	/// <summary>
	/// Level instances keyed by "worldId-levelId", for example "1-4". Level ids restart at 0 in
	/// every world, so the world id in the key keeps them apart.
	/// </summary>
	private Dictionary<string,GameObject>	__levels;
	/// <summary>
	/// Last display state applied to each level, with the same keys as __levels. parseLevel
	/// compares against it so that sprite changes and Destroy calls on child objects are not
	/// repeated on a refresh.
	/// </summary>
	private Dictionary<string,int>			__levelsState;
	/// <summary>
	/// Marks a level seen for the first time. It is never what gets cached: every branch of
	/// parseLevel replaces it with one of the four states below before writing __levelsState.
	/// </summary>
	protected static int LEVEL_NEW = 999;
	/// <summary>
	/// Has no initializer, so it holds the default 0. Marks a locked level that is not the last of
	/// its world, drawn with the target sprite and the padlock.
	/// </summary>
	protected static int LEVEL_LOCK;
	/// <summary>
	/// Marks the locked last level of a world, drawn with a stars counter instead of the padlock.
	/// </summary>
	protected static int LEVEL_LOCK_SPE = -1;
	/// <summary>
	/// Marks an unlocked level colored blue: it has at least one star or it is the world's last
	/// level.
	/// </summary>
	protected static int LEVEL_UNLOCK = 1;
	/// <summary>
	/// Marks an unlocked level colored green: it has no star yet and it is not the last level.
	/// </summary>
	protected static int LEVEL_UNLOCK_PLAYBLE = 2;

    /// <summary>
    /// The XML gives three worlds with ids 0 to 2, each holding levels 0 to 15. Each level has a
    /// scene name, an objective type with its parameter, star_2 and star_3 values and an ordered
    /// bubble list. The world and level ids in this XML become the dictionary keys and click
    /// parameters used throughout the class. The manager and the dictionaries are both created
    /// before loadProgression, which needs them.
    /// </summary>
    void Start()
    {
		// LEVELS DEFINITION (XML)
		__manager = (
			new AdventureModeManager(
				"<adventureMode>"
				// WORLD 1 - DISCOVERY
					+	"<world id='0' name='title_discovery'>"
						// TUTO
						+		"<level id='0' scene='adventure_level_1_1' objectifType='bille' objectifParam='BilleStatic_classicLot_3' star_2='2' star_3='1'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic3'/>"
						+			"<bubble id='4' type='classic3'/>"
						+		"</level>"
						// SCORE A)
						+		"<level id='1' scene='adventure_level_1_2' objectifType='score' objectifParam='1' star_2='4' star_3='2'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic3'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+		"</level>"
						// BILLES A)
						+		"<level id='2' scene='adventure_level_1_3' objectifType='nb_billes' objectifParam='5' star_2='6' star_3='5'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic3'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+			"<bubble id='6' type='classic3'/>"
						+		"</level>"
						// SCORE A)
						+		"<level id='3' scene='adventure_level_1_2' objectifType='score' objectifParam='1' star_2='3' star_3='2'>"
						+			"<bubble id='0' type='classic5'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic3'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+			"<bubble id='6' type='classic3'/>"
						+		"</level>"
						// BILLES B)
						+		"<level id='4' scene='adventure_level_1_5' objectifType='bille' objectifParam='BilleStatic_classicLot_5' star_2='3' star_3='1'>"
						+			"<bubble id='0' type='classic5'/>"
						+			"<bubble id='1' type='classic5'/>"	
						+			"<bubble id='2' type='classic5'/>"		
						+			"<bubble id='3' type='classic5'/>"		
						+			"<bubble id='4' type='classic5'/>"		
						+		"</level>"			
						// TIMER A)
						+		"<level id='5' scene='adventure_level_1_6' objectifType='survie' objectifParam='8' star_2='1' star_3='4'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic3'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+			"<bubble id='6' type='classic3'/>"
						+			"<bubble id='7' type='classic3'/>"
						+		"</level>"			
						// SCORE B)
						+		"<level id='6' scene='adventure_level_1_7' objectifType='score' objectifParam='3' star_2='8' star_3='7'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic5'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+			"<bubble id='6' type='classic3'/>"
						+			"<bubble id='7' type='classic3'/>"
						+			"<bubble id='8' type='classic3'/>"
						+			"<bubble id='9' type='classic3'/>"
						+			"<bubble id='10' type='classic3'/>"
						+			"<bubble id='11' type='classic3'/>"
						+		"</level>"			
						// BILLES D)
						+		"<level id='7' scene='adventure_level_1_8' objectifType='nb_billes' objectifParam='8' star_2='5' star_3='4'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic3'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+		"</level>"			
						// SCORE D)
						+		"<level id='8' scene='adventure_level_1_2' objectifType='score' objectifParam='3' star_2='9' star_3='6'>"
						+			"<bubble id='0' type='classic7'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+			"<bubble id='3' type='classic5'/>"
						+			"<bubble id='4' type='classic3'/>"
						+			"<bubble id='5' type='classic3'/>"
						+			"<bubble id='6' type='classic5'/>"
						+			"<bubble id='7' type='classic3'/>"
						+			"<bubble id='8' type='classic3'/>"
						+			"<bubble id='9' type='classic3'/>"
						+			"<bubble id='10' type='classic5'/>"
						+		"</level>"
						// TUTO RETARD
						+		"<level id='9' scene='adventure_level_1_10' objectifType='bille' objectifParam='BilleStatic1_classicLot_1' star_2='2' star_3='1'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+		"</level>"			
						// BILLES B)
						+		"<level id='10' scene='adventure_level_1_2' objectifType='score' objectifParam='3' star_2='8' star_3='5'>"
						+			"<bubble id='0' type='retard'/>"
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='retard'/>"			
						+		"</level>"			
						// BILLES C)
						+		"<level id='11' scene='adventure_level_1_12' objectifType='bille' objectifParam='BilleStatic_classicLot_7' star_2='4' star_3='2'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+		"</level>"			
						// BILLES D)
						+		"<level id='12' scene='adventure_level_1_13' objectifType='nb_billes' objectifParam='6' star_2='7' star_3='6'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic5'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+			"<bubble id='7' type='classic5'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='classic3'/>"			
						+		"</level>"			
						// TIMER B)
						+		"<level id='13' scene='adventure_level_1_14' objectifType='survie' objectifParam='10' star_2='1' star_3='3'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic7'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic5'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='classic5'/>"			
						+			"<bubble id='7' type='classic5'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='classic3'/>"			
						+		"</level>"			
						// BILLES D)
						+		"<level id='14' scene='adventure_level_1_15' objectifType='billes' objectifParam='BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_1;BilleStatic4_classicLot_1;BilleStatic5_classicLot_1;BilleStatic6_classicLot_1;BilleStatic7_classicLot_1' star_2='2' star_3='1'>"
						+			"<bubble id='0' type='classic3'/>"
						+			"<bubble id='1' type='classic3'/>"
						+			"<bubble id='2' type='classic3'/>"
						+		"</level>"			
						// BILLES E)
						+		"<level id='15' scene='adventure_level_1_16' objectifType='bille' objectifParam='BilleStatic1_classicLot_3' star_2='4' star_3='4'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='bomb'/>"			
						+			"<bubble id='3' type='bomb'/>"			
						+			"<bubble id='4' type='bomb'/>"			
						+		"</level>"
						+	"</world>"
				// CASINO
					+	"<world id='1' name='title_casino'>"
						// SCORE A)
						+		"<level id='0' scene='adventure_level_2_0' objectifType='billes' objectifParam='BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_1;BilleStatic4_classicLot_1;BilleStatic5_classicLot_1' star_2='5' star_3='4'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='bomb'/>"			
						+			"<bubble id='6' type='classic7'/>"			
						+		"</level>"			
						// SCORE A)
						+		"<level id='1' scene='adventure_level_2_1' objectifType='score' objectifParam='3' star_2='9' star_3='6'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+			"<bubble id='8' type='classic3'/>"			
						+			"<bubble id='9' type='classic3'/>"			
						+			"<bubble id='10' type='retard'/>"			
						+			"<bubble id='11' type='retard'/>"			
						+		"</level>"			
						// TIMER A)
						+		"<level id='2' scene='adventure_level_2_2' objectifType='survie' objectifParam='8' star_2='1' star_3='3'>"
						+			"<bubble id='0' type='classic5'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic5'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+		"</level>"			
						// SCORE A)
						+		"<level id='3' scene='adventure_level_2_3' objectifType='score' objectifParam='2' star_2='6' star_3='4'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+		"</level>"			
						// TUTO RETARD B)
						+		"<level id='4' scene='adventure_level_2_4' objectifType='score' objectifParam='5' star_2='5' star_3='4'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+		"</level>"			
						// TUTO RETARD B)
						+		"<level id='5' scene='adventure_level_2_5' objectifType='bille' objectifParam='BilleStatic2_classicLot_2' star_2='3' star_3='2'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+		"</level>"			
						// TUTO RETARD B)
						+		"<level id='6' scene='adventure_level_2_6' objectifType='bille' objectifParam='BilleStatic_classicLot_6' star_2='5' star_3='3'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+		"</level>"			
						// SCORE B)
						+		"<level id='7' scene='adventure_level_2_7' objectifType='score' objectifParam='5' star_2='6' star_3='5'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+		"</level>"			
						// BILLES C)
						+		"<level id='8' scene='adventure_level_2_8' objectifType='nb_billes' objectifParam='7' star_2='8' star_3='7'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+			"<bubble id='8' type='classic3'/>"			
						+		"</level>"			
						// MIXE A)
						+		"<level id='9' scene='adventure_level_2_9' objectifType='billes' objectifParam='BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_1;BilleStatic4_classicLot_1' star_2='4' star_3='3'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+		"</level>"			
						// TIMER B)
						+		"<level id='10' scene='adventure_level_2_10' objectifType='survie' objectifParam='6' star_2='1' star_3='2'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+		"</level>"			
						// MIXE A)
						+		"<level id='11' scene='adventure_level_2_11' objectifType='bille' objectifParam='BilleStatic1_classicLot_8' star_2='6' star_3='4'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+		"</level>"			
						// SCORE C)
						+		"<level id='12' scene='adventure_level_2_12' objectifType='nb_billes' objectifParam='7' star_2='7' star_3='6'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+			"<bubble id='8' type='classic3'/>"			
						+		"</level>"			
						// MIXE
						+		"<level id='13' scene='adventure_level_2_13' objectifType='billes' objectifParam='BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_1;BilleStatic4_classicLot_1' star_2='4' star_3='3'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='bomb'/>"			
						+		"</level>"			
						// TIMER MIXE
						+		"<level id='14' scene='adventure_level_2_14' objectifType='survie' objectifParam='6' star_2='1' star_3='3'>"
						+			"<bubble id='0' type='classic5'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+		"</level>"			
						// TUTO RETARD B)
						+		"<level id='15' scene='adventure_level_2_15' objectifType='score' objectifParam='7' star_2='14' star_3='12'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='retard'/>"			
						+			"<bubble id='11' type='retard'/>"			
						+			"<bubble id='12' type='retard'/>"			
						+			"<bubble id='13' type='retard'/>"			
						+			"<bubble id='14' type='retard'/>"			
						+			"<bubble id='15' type='retard'/>"			
						+		"</level>"
						+	"</world>"
				// GAMING
					+	"<world id='2' name='title_gaming' background='gaming'>"
						// SCORE A)
						+		"<level id='0' scene='adventure_level_3_1' objectifType='nb_billes' objectifParam='5' star_2='6' star_3='5'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+		"</level>"			
						// TIMER A)
						+		"<level id='1' scene='adventure_level_3_2' objectifType='survie' objectifParam='6' star_2='1' star_3='2'>"
						+			"<bubble id='0' type='classic5'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+		"</level>"			
						// SCORE A)
						+		"<level id='2' scene='adventure_level_3_3' objectifType='score' objectifParam='3' star_2='8' star_3='7'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='bomb'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='classic3'/>"			
						+			"<bubble id='9' type='classic3'/>"			
						+		"</level>"			
						// SCORE B)
						+		"<level id='3' scene='adventure_level_3_4' objectifType='billes' objectifParam='BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_2;BilleStatic4_classicLot_2;BilleStatic5_classicLot_1' star_2='7' star_3='6'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='bomb'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='bomb'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='bomb'/>"			
						+		"</level>"			
						// TUTO RETARDS B)
						+		"<level id='4' scene='adventure_level_3_5' objectifType='nb_billes' objectifParam='7' star_2='11' star_3='11'>"
						+			"<bubble id='0' type='classic5'/>"			
						+			"<bubble id='1' type='classic7'/>"			
						+			"<bubble id='2' type='bomb'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='bomb'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='bomb'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+			"<bubble id='8' type='bomb'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='classic3'/>"			
						+			"<bubble id='11' type='classic5'/>"			
						+			"<bubble id='12' type='classic3'/>"			
						+		"</level>"			
						// BILLES B)
						+		"<level id='5' scene='adventure_level_3_6' objectifType='billes' objectifParam='BilleStatic1_classicLot_1;BilleStatic2_classicLot_1;BilleStatic3_classicLot_1;BilleStatic4_classicLot_1;BilleStatic5_classicLot_1;BilleStatic6_classicLot_1;BilleStatic7_classicLot_1;BilleStatic8_classicLot_1;BilleStatic9_classicLot_1;BilleStatic10_classicLot_1;BilleStatic11_classicLot_1;BilleStatic12_classicLot_1;BilleStatic13_classicLot_1;BilleStatic14_classicLot_1;BilleStatic15_classicLot_1;BilleStatic16_classicLot_1;BilleStatic17_classicLot_1;BilleStatic18_classicLot_1;BilleStatic19_classicLot_1;BilleStatic20_classicLot_1;BilleStatic21_classicLot_1;BilleStatic22_classicLot_1;BilleStatic23_classicLot_1' star_2='5' star_3='4'>"
						+			"<bubble id='0' type='bomb'/>"			
						+			"<bubble id='1' type='bomb'/>"
						+			"<bubble id='2' type='bomb'/>"
						+			"<bubble id='3' type='bomb'/>"
						+			"<bubble id='4' type='bomb'/>"
						+			"<bubble id='5' type='bomb'/>"
						+		"</level>"			
						// SCORE C)
						+		"<level id='6' scene='adventure_level_3_7' objectifType='score' objectifParam='1' star_2='6' star_3='3'>"
						+			"<bubble id='0' type='classic3'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='classic3'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+		"</level>"			
						// TIMER B)
						+		"<level id='7' scene='adventure_level_3_8' objectifType='survie' objectifParam='10' star_2='2' star_3='3'>"
						+			"<bubble id='0' type='classic5'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='classic3'/>"			
						+			"<bubble id='4' type='bomb'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='classic3'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='bomb'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='classic3'/>"			
						+		"</level>"			
						// SCORE C)
						+		"<level id='8' scene='adventure_level_3_9' objectifType='bille' objectifParam='BilleStatic3_classicLot_10' star_2='8' star_3='7'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='bomb'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='retard'/>"			
						+			"<bubble id='11' type='retard'/>"			
						+			"<bubble id='12' type='bomb'/>"			
						+		"</level>"			
						// FREE CHOICE
						+		"<level id='9' scene='adventure_level_3_10' objectifType='nb_billes' objectifParam='7' star_2='8' star_3='7'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='retard'/>"			
						+		"</level>"			
						// TIMER TUTO RETARDS C)
						+		"<level id='10' scene='adventure_level_3_11_debug' objectifType='survie' objectifParam='10' star_2='3' star_3='4'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+		"</level>"			
						// FREE CHOICE
						+		"<level id='11' scene='adventure_level_3_12' objectifType='score' objectifParam='3' star_2='7' star_3='6'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+		"</level>"			
						// TUTO RETARD B)
						+		"<level id='12' scene='adventure_level_3_13' objectifType='nb_billes' objectifParam='6' star_2='7' star_3='6'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='retard'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='retard'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='retard'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='retard'/>"			
						+			"<bubble id='10' type='retard'/>"			
						+			"<bubble id='11' type='retard'/>"
						+		"</level>"			
						// SCORE C)
						+		"<level id='13' scene='adventure_level_3_14' objectifType='score' objectifParam='3' star_2='9' star_3='7'>"
						+			"<bubble id='0' type='retard'/>"			
						+			"<bubble id='1' type='classic3'/>"			
						+			"<bubble id='2' type='retard'/>"			
						+			"<bubble id='3' type='bomb'/>"			
						+			"<bubble id='4' type='classic3'/>"			
						+			"<bubble id='5' type='retard'/>"			
						+			"<bubble id='6' type='retard'/>"			
						+			"<bubble id='7' type='classic3'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='bomb'/>"			
						+			"<bubble id='10' type='classic3'/>"			
						+		"</level>"			
						// TIMER C)
						+		"<level id='14' scene='adventure_level_3_15' objectifType='billes' objectifParam='BilleStatic1_classicLot_5' star_2='5' star_3='3'>"
						+			"<bubble id='0' type='bomb'/>"			
						+			"<bubble id='1' type='bomb'/>"			
						+			"<bubble id='2' type='bomb'/>"			
						+			"<bubble id='3' type='bomb'/>"			
						+			"<bubble id='4' type='bomb'/>"			
						+			"<bubble id='5' type='bomb'/>"			
						+		"</level>"			
						// BILLES D)
						+		"<level id='15' scene='adventure_level_3_16' objectifType='survie' objectifParam='15' star_2='2' star_3='5'>"
						+			"<bubble id='0' type='classic7'/>"			
						+			"<bubble id='1' type='classic5'/>"			
						+			"<bubble id='2' type='classic3'/>"			
						+			"<bubble id='3' type='retard'/>"			
						+			"<bubble id='4' type='bomb'/>"			
						+			"<bubble id='5' type='classic7'/>"			
						+			"<bubble id='6' type='classic5'/>"
						+			"<bubble id='7' type='classic3'/>"			
						+			"<bubble id='8' type='retard'/>"			
						+			"<bubble id='9' type='bomb'/>"			
						+			"<bubble id='10' type='classic7'/>"			
						+			"<bubble id='11' type='classic5'/>"			
						+			"<bubble id='12' type='classic3'/>"			
						+			"<bubble id='13' type='retard'/>"			
						+			"<bubble id='14' type='bomb'/>"			
						+		"</level>"
						+	"</world>"
					+ "</adventureMode>"		
			)
		);
		
		// COMPONENTS
		__worldTable = worldContainer.GetComponent<UITable>();
		
		// VIEWS
		__worlds = new Dictionary<string,GameObject>();
		// The caches start empty on each Start, so the first loadProgression call instantiates
		// every world and level.
		__levels = new Dictionary<string,GameObject>();		
		// Holds one of the LEVEL_* values per level key; it is filled at the end of parseLevel.
		__levelsState = new Dictionary<string,int>();		
			
		// UPDATE PROGRESSION
		loadProgression();
    }
	
	/// <summary>
	/// Unity runs this each time the object is activated, so the title label's key is set and
	/// looked up again on every activation.
	/// </summary>
	void OnEnable()
	{
		// The key is assigned before Localize so that the lookup uses it.
		title.key = "home_adventure";
		title.Localize();
	}
	
	/// <summary>
	/// Public so that code outside this class can start the menu music; it goes through the
	/// SoundsManager singleton, like stopMusic.
	/// </summary>
	public void playMusic()
	{
		// Both arguments are passed unchanged to SoundsManager, which decides what they mean.
		SoundsManager.instance.playMusic(SoundsManager.MUSIC_MAIN,false);
	}
	
	public void stopMusic()
	{
		// Stops whatever music SoundsManager is playing.
		SoundsManager.instance.stopMusic();
	}
	
	// ACTIONS MANAGER UI	
	public override void onEscape()
	{
		// Back navigation is handed to the state machine: the "back" event decides which screen
		// follows.
		getFSM().SendEvent("back");
    }
	
	// UPDATE MANAGER
	protected void loadProgression()
	{	
		// GET MODEL
		GameObject prefabWorld = (GameObject) Resources.Load("adventure_world");
		// Both templates are loaded by name from a Resources folder and passed down so that
		// parseWorld and parseLevel can clone them. Only this first pass supplies templates.
		GameObject prefabLevel = (GameObject) Resources.Load("adventure_level");
		
		// PARSE
		foreach(World world in __manager.getWorlds())
		{
			// Worlds are handled in the order getWorlds returns them, and each world finishes all
			// of its levels before the next world starts.
			parseWorld (world,worldContainer,prefabWorld,prefabLevel);
		}
		// Lays out the world instances once every world and its levels exist. Each world's own
		// level table has already been repositioned inside parseWorld.
		__worldTable.Reposition();
	}
	
	/// <summary>
	/// Finds or creates the world instance, then refreshes every level in it. The templates default
	/// to null because updateStars calls this without them; when the world and its levels are
	/// already cached, the templates are not touched.
	/// </summary>
	protected void parseWorld(World _world, GameObject _container, GameObject _template = null, GameObject _templateLevel = null)
	{			
		// GET WORLD
		GameObject world = null;
		// The world id is turned into a string both for the cache key and for the GameObject name,
		// so the same id string finds the cached instance on later passes.
		if(__worlds.ContainsKey(_world.getId().ToString()))
		{
			// A cached world is reused as it is; its title was set when it was created.
			world = __worlds[_world.getId().ToString()];
		}
		else
		{
			// NGUITools.AddChild clones the template as a child of worldContainer and puts the
			// clone on the parent's layer.
			world = NGUITools.AddChild(worldContainer,_template);
			world.name = _world.getId().ToString();
			// This local named title hides the title field inside this block. It is the label on
			// the world prefab's Title/Name child.
			UILabel title = world.transform.FindChild("Title/Name").gameObject.GetComponent<UILabel>();
			// The world name is used as a localization key, and only when the world is created, so
			// a refresh does not re-translate it.
			title.text = Localization.instance.Get(_world.getName());
			// Registered after the title is set, so a cached world always already has its title.
			__worlds.Add(_world.getId().ToString(),world);
		}
		
		// LEVELS
		GameObject levelContainer = world.transform.FindChild("Levels").gameObject;
		// Level bubbles are parented under the prefab's Levels child, and its UITable lays them
		// out.
		UITable levelTable = levelContainer.GetComponent<UITable>();
		// levelIndex is incremented before each parseLevel call, so levelIndex == levelCount is
		// true only for the last level in the list. With sixteen levels, that is the sixteenth
		// call.
		int levelIndex = 0;
		int levelCount = _world.getLevels().Count;
		// Running star total. Each level receives the total before its own stars are added, so the
		// last level gets the sum over all earlier levels of its world. For example, if the first
		// fifteen levels earned 20 stars between them, the last level receives 20.
		int nbTotalStars = 0;
		foreach(Level level in _world.getLevels())
		{
			levelIndex++;
			// parseLevel returns the stars of the level it just handled. A locked level returns 0
			// and adds nothing to the total.
			nbTotalStars += parseLevel(_world, level, levelContainer, _templateLevel, levelIndex == levelCount,nbTotalStars);
		}

		// NEED TO RESIZE INFO
		levelTable.Reposition();
	}
	
	/// <summary>
	/// Creates or refreshes one level bubble and returns its star count. _lastLevel selects the
	/// special rules for a world's final level, and _nbStars is the star total of the earlier
	/// levels, shown on that final level while it is locked. The cached state records which
	/// one-time changes, such as destroying the padlock, have already been made.
	/// </summary>
	protected int parseLevel(World _world, Level _level, GameObject _container, GameObject _template, bool _lastLevel, int _nbStars)
	{
		// LEVEL DIRECTORY
		string levelKey = _world.getId()+"-"+_level.getId();
		
		// GET LEVEL TEMPLATE
		GameObject level = null;
		// Stays LEVEL_NEW only when the level has no instance yet; otherwise it is replaced by the
		// cached state.
		int currentState = LEVEL_NEW;
		if(__levels.ContainsKey(levelKey))
		{
			// A level in __levels also has an entry in __levelsState, because both are written
			// during the same call that created it.
			level = __levels[levelKey];
			// SAVE CURRENT STATE
			currentState = __levelsState[levelKey];
		}
		else
		{
			// The new bubble is named after its level id only, so names repeat across worlds;
			// lookups go through levelKey instead.
			level = NGUITools.AddChild(_container,_template);
			level.name = _level.getId().ToString();
			// Links the bubble to the shared scroll panel, so a drag that starts on a bubble moves
			// the panel.
			UIDragPanelContents dragPanel = level.GetComponent<UIDragPanelContents>();
			dragPanel.draggablePanel = panelContainer;
			// REGISTER INSTANCE
			__levels.Add (levelKey,level);
		}
		
		// CLEAN PREVIOUS LINKS
		foreach(UISendMessage msg in level.GetComponentsInChildren<UISendMessage>(true))
		{
			// Removes the click and release handlers added by an earlier pass, so a refresh does
			// not stack several open or updatePosition messages on one bubble. The search includes
			// inactive children, and Destroy takes effect at the end of the frame.
			Destroy(msg);
		}

		// SET VIEW INFOS
		UILabel levelId = level.transform.FindChild("ID").gameObject.GetComponent<UILabel>();
		// Level ids start at 0 but are displayed starting at 1: level id 0 is labelled "1".
		levelId.text = (_level.getId() + 1).ToString();
		// The Bubble sprite carries the locked or unlocked look; its sprite name, color and alpha
		// are all set below.
		UISprite borderColor = level.transform.FindChild("Bubble").gameObject.GetComponent<UISprite>();
		
		// SET UNLOCKED RULES
		UISendMessage refreshIndex = level.AddComponent<UISendMessage>();
		// This handler is added on every pass, whether the level is locked or not: releasing any
		// bubble sends updatePosition to worldContainer.
		refreshIndex.target = worldContainer;
		refreshIndex.trigger = "OnRelease";
		refreshIndex.function = "updatePosition";
		
		// ENABLE LEVEL
		int nbStars = 0;
		// A level counts as unlocked inside the editor, for two fixed player ids, or when the
		// manager reports it unlocked. The || chain stops at the first test that is true, so
		// inside the editor ScoreloopManager is not queried.
		if(Application.isEditor || ScoreloopManager.getInstance().getPlayerId().Equals("16") || ScoreloopManager.getInstance().getPlayerId().Equals("18") || __manager.isLevelUnlocked(_world.getId(),_level.getId()))
		{
			// GET STARS
			nbStars = __manager.getLevelNbStars(_world.getId(),_level.getId());
			
			// UNLOCK ACTION
			UISendMessage actionClick = level.AddComponent<UISendMessage>();
			// A click sends open to this component's GameObject with a "world_level" string; for
			// world 2, level 7 that string is "2_7".
			actionClick.target = gameObject;
			actionClick.trigger = "OnClick";
			actionClick.function = "open";
			// The underscore is the separator that open splits on.
			actionClick.param = _world.getId() + "_" + _level.getId();
			
			// UPDATE PLAYABLE STATE
			if(currentState != LEVEL_UNLOCK && currentState != LEVEL_UNLOCK_PLAYBLE)
			{
				// LEVEL MANAGED BY THE PLAYER
				bool specialLevel = currentState == LEVEL_LOCK_SPE || currentState == LEVEL_NEW;

				// UNLOCKED COLORS
				float playable_level_alpha = 1;
				// This block runs once per level: when the level is created, or on the first pass
				// after a locked level becomes unlocked. Later passes skip it because the state is
				// by then UNLOCK or UNLOCK_PLAYBLE.
				borderColor.spriteName = "bubble_adventure";
				borderColor.alpha = playable_level_alpha;
				// Unlocked bubbles show their number in white at full opacity.
				levelId.color = Color.white;
				levelId.alpha = playable_level_alpha;
				
				// CLEAN UI
				if(specialLevel)
				{
					// REMOVE AND RESIZE LOCKER DONT SHOW IT!!!!
					Destroy(level.transform.FindChild("Locker").gameObject);
					// A new level or a locked last level still has both the padlock and the stars
					// counter. A level in LEVEL_LOCK already lost its counter when it was locked,
					// so the branch below removes only the padlock.
					Destroy(level.transform.FindChild("Stars Needed").gameObject);
				}
				else if(currentState == LEVEL_LOCK)
				{
					// REMOVE AND RESIZE LOCKER DONT SHOW IT!!!!
					Destroy(level.transform.FindChild("Locker").gameObject);
				}			
			}
			
			// COLORIZE
			if((nbStars > 0 || _lastLevel) && currentState != LEVEL_UNLOCK)
			{
				// Blue is applied when the level has stars or is the world's last level, unless it
				// is blue already.
				borderColor.color = EnvConstants.BLUE_COLOR;
				// The state is updated only when the color actually changes.
				currentState = LEVEL_UNLOCK;
			}
			 else if(nbStars == 0 && !_lastLevel && currentState != LEVEL_UNLOCK_PLAYBLE)
			{
				// Green marks an unlocked level with no star that is not the last one. A blue
				// level turns green again if its star count is reported as 0 on a later pass.
				borderColor.color = EnvConstants.GREEN_COLOR;
				currentState = LEVEL_UNLOCK_PLAYBLE;
			}
		// LOCK LEVEL
		}
		else
		{				
			// Locked bubbles are drawn at half opacity.
			float locked_level_alpha = 0.5f;
			// An ordinary locked level shows the padlock; the last level of a world shows a stars
			// counter instead.
			if(!_lastLevel)
			{
				// REMOVE PREVIOUS CLICK
				if(currentState != LEVEL_LOCK)
				{
					// Applied only on the first pass that finds this level locked, because the
					// Stars Needed child is destroyed here and cannot be looked up again.
					borderColor.spriteName = "target";
					borderColor.color = EnvConstants.BROWN_COLOR;
					borderColor.alpha = locked_level_alpha;
					levelId.color = EnvConstants.BROWN_COLOR;
					// The level number is fully hidden while the padlock is shown.
					levelId.alpha = 0;
					currentState = LEVEL_LOCK;
				
					Destroy(level.transform.FindChild("Stars Needed").gameObject);
					levelId.alpha = 0;
					GameObject lockContainer = level.transform.FindChild("Locker").gameObject;
					// The padlock is moved to the center of the bubble and faded like it.
					lockContainer.transform.localPosition = Vector3.zero;
					lockContainer.GetComponent<UISprite>().alpha = locked_level_alpha;
				}
			}
			else
			{	
				// REMOVE PREVIOUS CLICK
				if(currentState != LEVEL_LOCK_SPE)
				{
					// The sprite and colors are set only when the level is not already LOCK_SPE;
					// the counter below is rewritten on every pass.
					borderColor.spriteName = "bubble_adventure";
					borderColor.color = EnvConstants.BROWN_COLOR;
					borderColor.alpha = locked_level_alpha;
					levelId.color = Color.white;
					levelId.alpha = locked_level_alpha;		
				}
				
				// UPDATE NUM STARS
				UILabel starNeeded = level.transform.FindChild("Stars Needed").gameObject.GetComponent<UILabel>();
				// Shows the stars earned on the earlier levels against the world total minus 3.
				// For example, 20 stars earned in a world whose getTotalStars returns 48 reads
				// "20/45".
				starNeeded.text = _nbStars + "/" + (_world.getTotalStars()-3);
				currentState = LEVEL_LOCK_SPE;
			}					
		}
		
		// CACHE STATE
		if(__levelsState.ContainsKey(levelKey))
		{
			// Stored after every branch, so the next pass starts from the state applied on this
			// one.
			__levelsState[levelKey] = currentState;
		}
		else
		{
			__levelsState.Add(levelKey,currentState);
		}

		// UDPATE STARS
		GameObject star1 = level.transform.FindChild("star_1").gameObject;
		// The prefab needs the three children star_1, star_2 and star_3, which are looked up by
		// name on every pass.
		GameObject star2 = level.transform.FindChild("star_2").gameObject;
		GameObject star3 = level.transform.FindChild("star_3").gameObject;
		// The Vector2 converts to a Vector3 with z set to 0. A star is shown by giving it this
		// scale and hidden by scaling it to zero.
		Vector3 starSize = new Vector2(60,57);

		// SELECT STAR STATE
		star1.transform.localScale = 
		(nbStars == 1 || nbStars == 3)
			?  starSize
			: Vector3.zero;
		// Taking star_1 above together with these two: 1 star shows star_1 only, 2 stars show
		// star_2 and star_3, and 3 stars show all three. 0 stars, which includes every locked
		// level, hides them all.
		star2.transform.localScale = 
		(nbStars > 1 )
			?  starSize
			: Vector3.zero;
		star3.transform.localScale = 
		(nbStars > 1 )
			?  starSize
			: Vector3.zero;
		
		// SEND PARENT WORLD NBSTAR
		return nbStars;
	}

	// OPEN DIALOG
	protected void open(string _infos)
	{
		// _infos is the "world_level" string from the click handler; "2_7" gives world "2" and
		// level "7". Both parts stay strings and go to play unchanged.
		string[] params_split = _infos.Split('_'); 
		string worldId = params_split[0];
		string levelId = params_split[1];

		// PLAY
		play(worldId,levelId);
	}
	
	// OPEN GAME IS LEVEL UNLOCKED
	protected void play(string _worldId, string _levelId)
	{
		// SEND TO GAME
		game.newGame(_worldId,_levelId,__manager);
		// After newGame, the game controller receives this screen, so it holds a reference back to
		// the level view.
		game.setLevelsView(this);
		
		// PLAY
		getFSM().SendEvent("play");
	}
	
	/// <summary>
	/// Runs parseWorld again over every world without templates, so it relies on loadProgression
	/// having already created every instance. Each level reads its stars and unlock state from the
	/// manager again and changes only what its cached state shows has changed.
	/// </summary>
	public void updateStars(string _worldId, string _levelId)
	{
		// UPDATE BUBBLE INFO
		foreach(World world in __manager.getWorlds())
		{
			// worldContainer is passed as the container, just as on the first pass.
			parseWorld (world,worldContainer);
		}
	}
	
	protected void clean()
	{
	}
	
	// RESSET
	protected void resetScroll()
	{
		// Moves the scroll panel back to its starting position with
		// UIDraggablePanel.ResetPosition.
		panelContainer.ResetPosition();
	}

	protected void enableCenterAuto()
	{
		// UICenterOnChild recenters the table on the nearest child after a drag; these two methods
		// switch that on and off.
		worldContainer.GetComponent<UICenterOnChild>().enabled = true;
	}

	protected void disableCenterAuto()
	{
		worldContainer.GetComponent<UICenterOnChild>().enabled = false;
	}

	// KILL SPRING TO REMOVE PANEL RETURN ...
	protected void cancelSpring()
	{
		// SpringPanel is the NGUI component that animates a panel toward a target position, and
		// destroying it stops that motion where it is. When no spring is running there is no
		// component and nothing happens.
		SpringPanel sp = panelContainer.GetComponent<SpringPanel>();
		if(sp != null)
		{
			Destroy(sp);
		}
	}
	
	// AUTO
	public void autoHelp()
	{
		// Shows the help only while hasSetting finds no "Adventure Game" entry. The entry is
		// written with the value "1" before the help opens.
		if(!SavedInfosManager.getInstance().hasSetting("Adventure Game"))
		{
			SavedInfosManager.getInstance().setPlayerPrefString("Adventure Game","1");
			MainUICtrl.instance.showHelp();
		}
	}
}
