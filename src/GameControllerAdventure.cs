using UnityEngine;
using System;

/// <summary>
/// Adventure mode plays one level of one world and records its stars through the
/// AdventureModeManager when it ends.
/// </summary>
public class GameControllerAdventure : GameController {
	////////////////////
	//    ATTRIBUTS   //
	////////////////////
	protected int __score;
	protected int __nbDestroyedBilles;
	protected int __nbDestroyedBillesDuringThrow;
	protected int __nbCoups;

	protected bool __isLevelCompleted;

	// Donnée de l'adventure
	protected AdventureModeManager __adventureManager;
	protected int __currentWorldIndex;
	protected int __currentLevelIndex = 1;
	protected Level __currentLevel;
	protected int __currentBubbleIndex;
	protected int __nextBubbleIndex;
		
	// UI de jeu
	protected AdventureGameUICtrl __view;
	protected static Timer DESTROY_TIMER;


	////////////////////
	//  CONSTRUCTEUR  //
	////////////////////
	public GameControllerAdventure(AdventureModeManager _modeManager, int _worldIndex, int _levelIndex) : base() {
		__currentWorldIndex = _worldIndex;
		__currentLevelIndex = _levelIndex;

		__score = 0;
		__nbDestroyedBilles = 0;
		__nbDestroyedBillesDuringThrow = 0;
		__nbCoups = 0;
		__isLevelCompleted = false;
		__inputEnabled = true;

		// Les données
		__adventureManager = _modeManager;
		// Needed before setCurrent and the first bubble type lookup below, where
		// __currentBubbleIndex is still 0.
		__currentLevel = __adventureManager.getLevel(__currentWorldIndex, __currentLevelIndex);

		// Mise en place du terrain
		initCanon();
		loadStaticBilles();

		// Niveau
		__currentLevel.setCurrent();

		// Premiere boule
		__gameEngine.setBilleType(__currentLevel.getBubbleType(__currentBubbleIndex));
		
		// DESTROY_TIMER is static and shared by every controller. Its callback is rebound to this
		// instance and the timer stopped, so a run left pending by a previous level is dropped.
		if (DESTROY_TIMER == null) {
			DESTROY_TIMER = Timer.Create(0.55f, new System.Action(finishLevel), false);
		}

		DESTROY_TIMER.callback = new System.Action(finishLevel);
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
		if (__inputEnabled) {
			// Boucle de jeu
			__gameEngine.update(_dt);
		}
	}

	/// <summary>
	/// Completion is sticky once true. A loss or a completion only starts DESTROY_TIMER, and
	/// finishLevel runs when it fires.
	/// </summary>
	public override void billeStop(Bille _bille) {
		base.billeStop(_bille);

		// Si le niveau vient juste de se finir, on le fait savoir au chrono
		__isLevelCompleted = __isLevelCompleted || __currentLevel.isCompleted(__nbDestroyedBilles, __nbCoups, __gameEngine.getBilles().Count);

		bool isLevelLost = __currentLevel.isLost(__nbDestroyedBilles, __nbCoups, __gameEngine.getBilles().Count);

		if (__view != null) {
			__view.updateProgress();
		}

		// the lose anim is handled by the destruction
		if (__view != null && _bille.getType() == TypeBille.BOMBE) {
			__view.onBombeShot(_bille);
		}

		// check losing before completing
		if (isLevelLost || __isLevelCompleted) {
			// wait for the end anims before launching those
			DESTROY_TIMER.start ();
		} else {
			// Le niveau n'est pas terminé : on cycle la bille à utiliser
			if (__currentBubbleIndex > (__currentLevel.getNbBubbles() - 1)) {
				// Fin du niveau, il ne reste plus de billes
				if (__view != null) {
					// Reached once the index has passed the last bubble. billeThrow advances it,
					// so with 3 bubbles the third shot leaves it at 3, past index 2.
					__view.onDeath ();
				}

				// Plus de canon changement de type de bille ni animation next bubble
				__gameEngine.disableCanon();
			} else {
				// Le niveau n'est pas fini, on passe a la bille suivante
				__gameEngine.setBilleType(__currentLevel.getBubbleType(__currentBubbleIndex));
				// Animation bille suivante
				if (__view != null) {
					__view.animateNextBubble();
				} else {
					// Without a view the canon is re-enabled right away.
					__gameEngine.enableCanon();
				}
			}
		}
	}

	public override void billeDestroyed(Bille _bille) {
		// Ignored once death has disabled input.
		if (__inputEnabled) {
			base.billeDestroyed(_bille);

			// Incrémentation du nombre de billes éclatées
			__nbDestroyedBilles++;

			// One point per bille keeps __score equal to __nbDestroyedBilles.
			int gainPoint = 1;
			__score += gainPoint;



			// Combo ?
			__nbDestroyedBillesDuringThrow++;

			if (__view != null) {
				__view.onBilleDestroyed(_bille, gainPoint);
				__view.updateProgress();
			}

			// Only levels whose rule ends on a destruction are checked here. Other levels are
			// judged when the bille stops.
			if (__currentLevel.finishOnBilleDestroyed()) {
				__isLevelCompleted = __isLevelCompleted || __currentLevel.isCompleted(__nbDestroyedBilles, __nbCoups, __gameEngine.getBilles().Count);

				if (__isLevelCompleted) {
					// The moving bille is destroyed only if the timer is not already running, so
					// later destructions do not repeat the effect.
					if (!DESTROY_TIMER.isRunning()) {
						__gameEngine.destroyMovingBilleWithEffect();
					}
					DESTROY_TIMER.start();
				}
			}
		}
	}

	public override void billeThrow() {
		if (__inputEnabled)	{			
			base.billeThrow();

			// on enleve le canon pour le désactiver
			__gameEngine.disableCanon();			
			// __nbCoups and __currentBubbleIndex advance together, and the combo count restarts
			// with each throw.
			__nbCoups++;
			__nbDestroyedBillesDuringThrow = 0;
			__currentBubbleIndex++;

			if (__view != null) {
				__view.updateProgress();

				// big bubbles : start the timer now otherwise we can only shoot after an anim
				__view.currentBubbleHasBeenShot();
			}
		}
	}
	

	// Mort ! (Même IA s'il y en a)
	public override void death() {
		base.death();
		// Also halts update and makes billeDestroyed and billeThrow do nothing.
		__inputEnabled = false;

		if (__view != null) {
			__view.onDeath();
		}
	}

	// Méthode appelée en fin de partie pour charger le prochain niveau/upgrade etc.
	public void finishLevel() {
		// on stoppe tout !
		__gameEngine.destroyMovingBilleWithEffect();
		__gameEngine.disableCanon();

		// Here __currentBubbleIndex equals the number of bubbles shot.
		int nbStars = __currentLevel.getNbStars(__currentBubbleIndex, __score);
		Debug.Log ("NB STARS : " + nbStars);
		bool hasSet = __adventureManager.setLevelNbStars(__currentLevel.getWorld().getId(), __currentLevel.getId(), nbStars);

		if (__view != null) {
			// The stars display is refreshed only when the manager reports that it stored the
			// value.
			if (hasSet) {
				__view.updateStars (__currentLevel.getWorld().getId().ToString(), __currentLevel.getId().ToString());
			}
			__view.onEnd(nbStars);
		}
	}


	public int getScore() {
		return __score;
	}

	#region LoadLevel
	public new void destroyLevel() {
		GameObject.Destroy(__terrain); // distroy du terrain et de tout ce qui est dedans
	}

	public void setView(AdventureGameUICtrl _view) {
		__view = _view;
	}

	#endregion

	#region InfosLevel
	public int getNbShot() {
		return __nbCoups;
	}

	public int getBubblesOnScreen() {
		// Shots minus destroyed billes, so 7 shots with 4 destroyed gives 3.
		return __nbCoups - __nbDestroyedBilles;
	}

	public TypeBille getCurrentBubble() {
		return __currentLevel.getBubbleType(__currentBubbleIndex);
	}

	public bool hasNextBubble() {
		// With 5 bubbles, index 3 gives true (4 < 5) and index 4 gives false.
		return __currentBubbleIndex + 1 < __currentLevel.getNbBubbles();
	}

	/// <summary>
	/// No bounds check here, so call it only when hasNextBubble is true.
	/// </summary>
	public TypeBille getNextBubble() {
		return __currentLevel.getBubbleType(__currentBubbleIndex + 1);
	}

	public int getBubblesDestroyed() {
		return __nbDestroyedBilles;
	}

	#endregion
}
