using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Arcade mode chains levels from the ArcadeModeManager. Score and lives carry over between levels.
/// levelLoaded resets only the per-level counters, and reset() the score and lives.
/// </summary>
public class GameControllerArcade : GameController {
	protected ArcadeGameUICtrl __view;
	////////////////////
	//    ATTRIBUTS   //
	////////////////////
	protected int __score;
	/// <summary>
	/// __score, __score100 and __scoreNeg move together as score, score + 100 and minus score, so
	/// 12 points give 12, 112 and -12. Change them only through addScorePoints or reset.
	/// </summary>
	protected int __score100 = 100;
	protected int __scoreNeg;
	protected int __nbDestroyedBilles;
	protected int __nbDestroyedBillesDuringThrow;
	protected int __nbCoups;
	/// <summary>
	/// Play continues while this stays at zero or above, so starting at 3 the fourth death ends the
	/// game.
	/// </summary>
	protected int __nbVies = Constants.ARCADE_NB_VIES;
	protected bool __isLevelCompleted;

	protected ArcadeModeManager __arcadeManager;
	protected Level __currentLevel;
	protected System.Action __onDeath;
	protected System.Action __onBilleDestroyed;
	
	// Timer utilisé pour décompter la victoire du joueur
	protected static Timer DESTROY_TIMER;
	
	// Liste des bonus à ajouter (la clé est un nom de bonus, la valeur le timestamp du moment où il doit arriver)
	protected Dictionary<string, float> __bonusToAdd;

	// Test
	protected int __bonusPopped;
	protected int __bonusMissed;
	protected int __bonusGot;

	// Bonus at 25%, 50%, 75% of the objective
	protected int[] __bonusTrigger;

	////////////////////
	//  CONSTRUCTEUR  //
	////////////////////
	public GameControllerArcade(ArcadeModeManager _modeManager) : base() {
		__score = 0;
		__score100 = 100;
		__scoreNeg = 0;
		__nbDestroyedBilles = 0;
		__nbDestroyedBillesDuringThrow = 0;
		__nbCoups = 0;
		__isLevelCompleted = false;
		__inputEnabled = true;
		__bonusPopped = 0;
		__bonusMissed = 0;
		__bonusGot = 0;
		__nbVies = Constants.ARCADE_NB_VIES;

		// Les données
		__arcadeManager = _modeManager;
		__currentLevel = __arcadeManager.getCurrentLevel();

		// Mise en place du terrain
		initCanon();
		loadStaticBilles();
		
		// Niveau
		__currentLevel.setCurrent();

		// Bonus
		__bonusToAdd = new Dictionary<string, float>();
		// __bonusToAdd must exist before initBonus runs and before any bille is destroyed.
		initBonus();
		
		if (DESTROY_TIMER == null) {
			DESTROY_TIMER = Timer.Create(0.55f, new System.Action(finishLevel), false);
		}

		// The timer is static and shared, so it is rebound to this instance and stopped.
		DESTROY_TIMER.callback = new System.Action(finishLevel);
		DESTROY_TIMER.stop ();
	}



	public void levelLoaded() {
		__nbDestroyedBilles = 0;
		__nbDestroyedBillesDuringThrow = 0;
		__nbCoups = 0;
		__isLevelCompleted = false;
		__inputEnabled = true;
		__bonusPopped = 0;
		__bonusMissed = 0;
		__bonusGot = 0;

		// Drops bonuses still pending from the previous level.
		__bonusToAdd.Clear();

		// The new scene has its own StaticBilles, so the template is looked up again.
		__staticBilles = GameObject.Find("Terrain/StaticBilles");
		
		// Mise en place du terrain
		initCanon();
		loadStaticBilles();
		
		// Niveau
		__currentLevel.setCurrent();
		
		// Bonus
		initBonus();

		DESTROY_TIMER.stop ();
	}




	////////////////////
	//     METHODES   //
	////////////////////
	protected override void initCanon() {
		// Instantiation du canon du joueur 1
		__terrain = GameObject.Find("Terrain");
		__terrainP1 = GameObject.Find("Terrain/P1");
		__terrainP2 = GameObject.Find("Terrain/P2");
			
		__terrainP1.SetActive(true);
		if (__terrainP2 != null) {
			__terrainP2.SetActive(false);
		}
		
		GameObject canonP2 = GameObject.Find("Terrain/Canons/P2");
		if (canonP2 != null) {
			canonP2.SetActive(false);
		}
		
		__gameEngine.setCanon(GameObject.Find("Terrain/Canons/P1/PtCanon/Canon"), "Terrain/Canons/P1/PtCanon/Canon", 1);
		__gameEngine.enableCanon();
	}



	// Méthode appelée chaque Update. Le pas dt donne le temps entre chaque update pour avoir des temps uniformes
	public override void update(float _dt) {
		if (__inputEnabled)	{
			// Boucle de jeu
			__gameEngine.update(_dt);

			// Ajout des bonus dynamique
			ArrayList keys = new ArrayList(__bonusToAdd.Keys);
			foreach(string key in keys) {
				// A due bonus waits until no bille is moving.
				if (Time.time > __bonusToAdd[key] && !__gameEngine.isBilleMoving()) {
					// Ajout du bonus à la fin de la liste des billes
					__gameEngine.addBonus(key, Constants.BONUS_LENGTH);
					__bonusToAdd.Remove(key);
					__bonusPopped++;
				}
			}
		}
	}

	public override void billeStop(Bille _bille) {
		base.billeStop(_bille);

		// The canon comes back on every stop unless death or a score reset has disabled input.
		if (__inputEnabled) {
			__gameEngine.enableCanon ();
		}

		// Si le niveau vient juste de se finir, on le fait savoir au chrono
		__isLevelCompleted = __isLevelCompleted || __currentLevel.isCompleted(__nbDestroyedBilles, __nbCoups, __gameEngine.getBilles().Count);
		
		bool isLevelLost = __currentLevel.isLost(__nbDestroyedBilles, __nbCoups, __gameEngine.getBilles().Count);

		if (_bille.getType() == TypeBille.BOMBE && __view != null) {
			__view.onBombeShot(_bille);
		}

		// check loose + end
		if (isLevelLost || __isLevelCompleted) {
			DESTROY_TIMER.start ();
		}
	}

	public override void billeDestroyed(Bille _bille) {
		if (__inputEnabled) {
			base.billeDestroyed(_bille);

			int objectifScore = ((LevelScore)__currentLevel).getScoreObjectif();
			

			// Incrémentation du nombre de billes éclatées
			__nbDestroyedBilles++;

			int gainPoint = TypeBillesInfos.GetNbPoints(_bille.getType(), _bille.getInitialNumber());
			addScorePoints(gainPoint);



			__nbDestroyedBillesDuringThrow++;
			// Each bille after the first in one throw adds 5 combo points, and every third one (3,
			// 6, 9) also triggers onBubbledozer. Three in one throw earn gain, gain + 5 and gain +
			// 5.
			if (__nbDestroyedBillesDuringThrow > 1) {
				addScorePoints(Constants.NB_PTS_COMBO);
				if (__view != null) {
					__view.onCombo(_bille, gainPoint + Constants.NB_PTS_COMBO);
					if (__nbDestroyedBillesDuringThrow % 3 == 0) {
						__view.onBubbledozer();
					}
				}
			} else if (__view != null) {
				__view.onBilleDestroyed(_bille, gainPoint);
			}


			
			// Si le niveau vient juste de se finir, on le fait savoir au chrono
			__isLevelCompleted = __isLevelCompleted || __currentLevel.isCompleted(__nbDestroyedBilles, __nbCoups, __gameEngine.getBilles().Count);

			if (__isLevelCompleted) {
				if (!DESTROY_TIMER.isRunning()) {
					__gameEngine.destroyMovingBilleWithEffect();
				}
				// Rebound before start because the static timer's callback is shared.
				DESTROY_TIMER.callback = new System.Action(finishLevel);
				DESTROY_TIMER.start();
			} else { // Cycle des bonus !
				for (int i = 0; i < __bonusTrigger.Length; i++) {
					// Compared after the increment, and only while the level is not completed. The
					// index in the name keeps equal triggers from colliding in the dictionary.
					if (__nbDestroyedBilles == __bonusTrigger[i]) {
						addBonus("Bonus_" + __nbDestroyedBilles + "_" + i, i);
					}
				}
			}

			if (__onBilleDestroyed != null) {
				__onBilleDestroyed();
			}
		}
	}

	public override void billeThrow() {
		if (__inputEnabled)	{
			base.billeThrow();

			// on enleve le canon pour le désactiver
			__gameEngine.disableCanon();			
			__nbCoups++;
			__nbDestroyedBillesDuringThrow = 0;
		}
	}
	
	// Mort ! (Même IA s'il y en a)
	public override void death() {
		base.death();

		__nbVies--;
		
		// After a lost life, the moving bille is removed and the canon re-enabled. Below zero,
		// input stops for good.
		if (__nbVies >= 0) {
			if (__view != null) {
				__view.onLifeLost();
			}
			
			__gameEngine.destroyMovingBille();
			__gameEngine.enableCanon();
		} else {
			if (__view != null) {
				__view.onDeath();
			}

			// on retire la possibilité de mouvements
			__inputEnabled = false;
		}
	}

	// Méthode appelée en fin de partie pour charger le prochain niveau/upgrade etc.
	public void finishLevel() {
		Debug.Log ("FINISHED LEVEL : "+__isLevelCompleted);
		
		__gameEngine.disableCanon();
		
		__currentLevel = __arcadeManager.getNextLevel();

		// A null next level means the arcade run is complete.
		if (__currentLevel != null) {
			// passage au niveau suivant
			string nextSceneName = __currentLevel.getSceneName();
			if (__view != null) {
				__view.onLevelEnded(nextSceneName);
			}
		} else {
			if (__view != null) {
				__view.onArcadeComplete();
			}
		}
	}

	public float getScoreInPercent() {
		int objectifScore = ((LevelScore)__currentLevel).getScoreObjectif();
		// Based on destroyed billes, not on __score, so 15 of 60 gives 0.25.
		return (float)__nbDestroyedBilles / objectifScore;
	}

	public int getObjective() {
		return ((LevelScore)__currentLevel).getScoreObjectif();
	}

	public int getProgress() {
		return __nbDestroyedBilles;
	}
	
	public void setDeathCallBack(System.Action _onDeath) {
		__onDeath = _onDeath;
	}

	public void setBilleDestroyedCallBack(System.Action _onBilleDestroyed) {
		__onBilleDestroyed = _onBilleDestroyed;
	}

	public int getScore() {
		return __score;
	}

	#region LoadLevel
	public new void destroyLevel() {
		GameObject.Destroy(__terrain); // distroy du terrain et de tout ce qui est dedans
	}

	public void setView(ArcadeGameUICtrl _view) {
		__view = _view;
	}
	#endregion

	#region Bonus
	public void addBonus(string _nameBille, int _seed = 0) {
		// Seeding with the trigger index gives the same delay for a given index every time. It
		// also reseeds the shared generator for every other caller.
		UnityEngine.Random.seed = _seed;

		// dans un temps entre 1 et 4 secondes
		float timestamp = Time.time + UnityEngine.Random.Range (1, 4f);
		
		// A name that is already pending makes Dictionary.Add throw.
		__bonusToAdd.Add(_nameBille, timestamp);
	}

	public override void bonusGot(GameObject _bonus) {
		// on ajoute ses points au score
		// Un point a 1%
		__bonusGot++;

		addScorePoints(1);

		// Only the third bonus of a level adds 7 more, so three bonuses are worth 10 points in
		// all.
		bool won = __bonusGot == 3;

		if (won) {
			addScorePoints(Constants.ALL_BONUS_POINTS);
		}

		if (__view != null) {
			__view.onBonus(_bonus, __bonusGot, won);
		}
	}
	#endregion

	public void reset() {
		__score = 0;
		__score100 = 100;
		__scoreNeg = 0;
		__nbVies = Constants.ARCADE_NB_VIES;
	}

	#region SetterGetter
	public int getNbVies() {
		return __nbVies;
	}

	public override void bonusMissed() {
		__bonusMissed++;
	}

	#endregion

	public void addScorePoints(int _score) {
		// On check le score à chaque incrémentation, pour éviter les bidouillage tardif
		// Si ça ne fonctionne pas, on annule tout :)
		checkScore();

		__score += _score;
		__score100 += _score;
		__scoreNeg -= _score;
	}

	protected bool isScoreOk() {
		int tryScore = __score100 - 100;
		int tryScoreP = - __scoreNeg;

		return __score == tryScore && __score == tryScoreP;
	}

	protected void checkScore() {
		// On a mismatch, the score is zeroed and lives set to 0. death then takes them to -1,
		// which ends the game.
		if (!isScoreOk()) {
			__score = 0;
			__score100 = 100;
			__scoreNeg = 0;

			if (MainUICtrl.instance != null) {
				MainUICtrl.instance.showLocalNotif("CHEATER = LOOSER");
			}

			__inputEnabled = false;
			__nbVies = 0;
			death ();
		}
	}

	protected void initBonus() {
		// Précalcul pour avoir les billes à l'avance (cela permets de corriger la liste avant le début du jeu pour équilibrer)
		__gameEngine.preCalculateBonus();

		int objectifScore = ((LevelScore)__currentLevel).getScoreObjectif();

		__bonusTrigger = new int[3];
		// Triggers sit at 25, 50 and 75 percent, truncated, and the first is at least 1. An
		// objective of 10 gives 2, 5, 7; an objective of 3 gives 1, 1, 2.
		__bonusTrigger[0] = Mathf.Max(1, (int)(objectifScore * 0.25f));
		__bonusTrigger[1] = (int)(objectifScore * 0.5f);
		__bonusTrigger[2] = (int)(objectifScore * 0.75f);
	}
}
