/*
 * Drives the arcade-mode screen: it loads each level's scene from an inline level list, keeps one
 * GameControllerArcade across levels, and turns controller events (balls destroyed, combos,
 * bonuses, bombs, lost lives, level end, death) into labels, tweens and floating popups. Every
 * popup raises __nbNotifsPop and, when destroyed, calls endPopNotif to lower it. While that count
 * is above zero, level end, arcade completion and death are held back, and endPopNotif replays
 * them once it reaches zero. Screen changes go through FSM events, and end results are saved
 * locally and, when ScoreloopManager reports a connection, uploaded.
 */
using System.Collections;
using UnityEngine;

public class ArcadeGameUICtrl : GameUICtrl
{
    public UILabel scoreScreen;
    public UILabel highscoreScreen;
    public UIUniversalStick highscoreStick;
    public UILabel scoreFinPartie;
    public UILabel highScoreFinPartie;
    public UILabel newHighScoreFinPartie;
    public UILabel scorePause;
    public UILabel highscorePause;
    public UILabel titleLabel;

    /// <summary>
    /// Same object as __controller, typed as GameControllerArcade; null until initController
    /// creates it and again after resetAll clears it.
    /// </summary>
    protected GameControllerArcade __castedController;
    /// <summary>
    /// Created once by loadManager and kept across levels, so getCurrentLevel follows the player's
    /// progress; resetAll calls its reset.
    /// </summary>
    protected ArcadeModeManager __manager;
    public UILabel progressionLevelLabel;
    public UILabel progressionValueLabelIn;
    public UICustomProgressBar progression;

    public CheckGREEState greechecker;
    public UISmoothBlink lastLife;
    public GameObject[] lifes;
    public UISprite[] bonus;
    public UISpriteAnimation[] bonusGot;
    public UISpriteAnimation[] bonusMissed;

    public GameObject[] bubbles;
    public UISprite contourBubble3;

    public UIBlinker canonBlinker;
    protected string __currentLevelName;
    public UILabel levelcomplete;

    /// <summary>
    /// Id of the selected ball kind as last stored by setBubble ("3", "5", "7", "3_ret" or
    /// "bombe"); updateBombeDisplay reads it to drop a bomb selection when no bombs are left.
    /// </summary>
    protected string __billeId;
    /// <summary>
    /// Scene name of a level end that arrived while popups were on screen, or "-1" for a pending
    /// arcade completion; empty when nothing is pending.
    /// </summary>
    protected string __levelTermineEnAttente = string.Empty;
    protected int __nbBombes;
    public UISprite bombeIcon;
    public UILabel nbBombes;
    public GameObject bombeContainer;
    public GameObject bbDozerAnchor;

    /// <summary>
    /// Popups still on screen, plus one while the canon blinks; level end, arcade completion and
    /// death wait until it is zero.
    /// </summary>
    protected int __nbNotifsPop;

    public GameObject topStdContainer;
    public GameObject topScreenshot;
    public UILabel scoreScreenshot;
    public UILabel newHighScoreScreenshot;
    public GameObject endPopup;
    public GameObject helpButton;

    /// <summary>
    /// Builds the manager from the inline level list only on the first call, so later calls reload
    /// the current level without losing progress. Each list entry gives an id, a scene name, an
    /// objective type and its parameter. The per-level counters and deferred events are cleared so
    /// nothing carries over from the previous level.
    /// </summary>
    protected void loadManager()
    {
        if (__manager == null)
        {
            __manager = new ArcadeModeManager("<arcadeMode><level id='0' scene='arcade_level_1' objectifType='score' objectifParam='3'/><level id='1' scene='arcade_level_2' objectifType='score' objectifParam='3'/><level id='2' scene='arcade_level_3' objectifType='score' objectifParam='5'/><level id='3' scene='arcade_level_4' objectifType='score' objectifParam='3'/><level id='4' scene='arcade_level_5' objectifType='score' objectifParam='3'/><level id='5' scene='arcade_level_6' objectifType='score' objectifParam='3'/><level id='6' scene='arcade_level_7' objectifType='score' objectifParam='1'/><level id='7' scene='adventure_level_1_14' objectifType='score' objectifParam='3'/><level id='8' scene='arcade_level_9' objectifType='score' objectifParam='5'/><level id='9' scene='arcade_level_10' objectifType='score' objectifParam='10'/></arcadeMode>");
        }

        __currentLevelName = __manager.getCurrentLevel().getSceneName();
        StartCoroutine(loadScene(__currentLevelName));
        __nbBombes = 0;
        __nbNotifsPop = 0;
        __levelTermineEnAttente = string.Empty;
        deadReceived = false;
        canonBlinking = false;

        // The title counts from one: id 0 shows "1 / " followed by getNbLevel().
        int id = __manager.getCurrentLevel().getId();
        titleLabel.text = Localization.instance.Get("arcade_current_level").Replace("[id_level]", (id + 1) + " / " + __manager.getNbLevel());
    }

    /// <summary>
    /// The first call creates the controller bound to the manager and registers the score and death
    /// callbacks. Later calls keep the existing controller, and so its score, and only tell it the
    /// level is loaded. Either way the bonus row is reset, labels are refreshed and the game starts
    /// paused before the FSM advances.
    /// </summary>
    protected override void initController()
    {
        if (__controller == null)
        {
            __controller = new GameControllerArcade(__manager);
            __castedController = (GameControllerArcade)__controller;
            __castedController.setView(this);
            __castedController.setBilleDestroyedCallBack(updateScore);
            __castedController.setDeathCallBack(onDeath);
        }
        else
        {
            __castedController.levelLoaded();
        }

        reinitBonus();

        NGUITools.SetActive(__camera, false);

        __canon = GameObject.Find("Terrain/Canons/P1");

        updateScore();
        updateHighScore();
        updateProgress();
        pause();
        gameFSMNext();
    }

    /// <summary>
    /// setBubble runs first so __billeId is set before updateBombeDisplay reads it.
    /// </summary>
    public void resetBubbles()
    {
        setBubble("3");
        updateBombeDisplay();
    }

    /// <summary>
    /// Shows level "1" with no total; loadManager and onLevelEnded replace it with the "id / count"
    /// form.
    /// </summary>
    private void OnEnable()
    {
        titleLabel.text = Localization.instance.Get("arcade_current_level").Replace("[id_level]", "1");
    }

    /// <summary>
    /// On the end-of-game popup Escape restarts; elsewhere it toggles between pause and resume
    /// using __playing.
    /// </summary>
    public override void onEscape()
    {
        if (! getFSM().ActiveStateName.Equals("Popup Fin Ouvert"))
        {
            if (__playing)
            {
                pause();
            }
            else
            {
                resume();
            }
        }
        else
        {
            getFSM().SendEvent("restart");
        }
    }

    protected override void play()
    {
        base.play();
        updateScore();
        updateHighScore();
    }

    /// <summary>
    /// The score label update is guarded because __castedController is null before initController
    /// and after resetAll.
    /// </summary>
    protected override void pause()
    {
        base.pause();

        if (scorePause != null && __castedController != null)
        {
            scorePause.text = __castedController.getScore().ToString();
        }
    }

    protected void resume()
    {
        getFSM().SendEvent("resume");
    }

    protected void quit()
    {
        getFSM().SendEvent("quit");
    }

    protected void restart()
    {
        getFSM().SendEvent("restart");
    }

    /// <summary>
    /// Clearing __controller makes the next initController build a fresh GameControllerArcade
    /// instead of reusing the old one.
    /// </summary>
    protected void resetAll()
    {
        GameUICtrl.Engine.reinit();
        __nbBombes = 0;
        __controller = null;
        __castedController = null;
        __manager.reset();
    }

    protected void resetScore()
    {
        scoreScreen.text = "SCORE 0";
    }

    /// <summary>
    /// Also registered as the controller's ball-destroyed callback; it updates the screenshot
    /// header too, so a later share shows the current score.
    /// </summary>
    public void updateScore()
    {
        if (scoreScreen != null)
        {
            int score = __castedController.getScore();
            scoreScreen.text = "SCORE " + score;
            scoreScreenshot.text = "SCORE " + score;
        }
    }

    protected void updateHighScore()
    {
        int score = SavedInfosManager.getInstance().getArcadeHighscore();
        if (highscorePause != null)
        {
            highscorePause.text = score.ToString();
        }
        highscoreScreen.text = score.ToString();
        highscoreStick.reposition();
    }

    /// <summary>
    /// Shows the controller's percentage on the bar and a count clamped to the objective, e.g.
    /// progress 4 with objective 3 shows "3/3".
    /// </summary>
    protected void updateProgress()
    {
        progression.setAmount(__castedController.getScoreInPercent());

        progressionLevelLabel.text = Localization.instance.Get("arcade_current_level").Replace("[id_level]", (__manager.getCurrentLevel().getId() + 1).ToString());

        int value = __castedController.getProgress();
        if (value > __castedController.getObjective())
        {
            value = __castedController.getObjective();
        }

        progressionValueLabelIn.text = value + "/" + __castedController.getObjective();
    }

    /// <summary>
    /// The canon stays hidden until stopBlinkCanon shows it again.
    /// </summary>
    public void onLifeLost()
    {
        getFSM().SendEvent("loose_life");
        NGUITools.SetActive(__canon, false);
    }

    protected bool canonBlinking;

    /// <summary>
    /// canonBlinking makes repeated calls count only once toward __nbNotifsPop, so the single
    /// endPopNotif in stopBlinkCanon balances it.
    /// </summary>
    public void blinkCanon()
    {
        if (!canonBlinking)
        {
            canonBlinker.target = __canon;
            __nbNotifsPop++;
            canonBlinking = true;
        }
    }

    public void stopBlinkCanon()
    {
        NGUITools.SetActive(__canon, true);

        gameFSMNext();
        endPopNotif();

        canonBlinking = false;
    }

    /// <summary>
    /// Shrinks the heart for the life just lost: lifes[2 - nbVie] maps 2 remaining lives to
    /// lifes[0] and 0 remaining to lifes[2], so lifes needs three entries and nbVie must stay
    /// within 0 to 2. At zero lives it also plays the last-life sound and shows the blinking
    /// warning.
    /// </summary>
    public void removeHeart()
    {
        int nbVie = __castedController.getNbVies();
        GameObject lifeGO = lifes[2 - nbVie];
        Hashtable args = new Hashtable();
        args.Add("scale", Vector3.zero);
        args.Add("time", 0.45f);
        args.Add("easetype", iTween.EaseType.easeInBack);
        iTween.ScaleTo(lifeGO, args);

        if (nbVie == 0)
        {
            SoundsManager.instance.playSound(SoundsManager.SOUNDS_LAST_LIFE, 0f);
            NGUITools.SetActive(lastLife.gameObject, true);
        }

    }

    protected void endHideLife()
    {

    }

    protected bool deadReceived;

    /// <summary>
    /// With popups pending it only sets deadReceived. endPopNotif then calls onDeath each time a
    /// popup closes, and the death runs once the count reaches zero. A pending death wins over a
    /// pending level end, because endPopNotif skips the level check while deadReceived is set.
    /// </summary>
    public void onDeath()
    {
        if (__nbNotifsPop <= 0)
        {
            lastLife.destroy();
            GameUICtrl.Engine.reinitCanon();
            NGUITools.SetActive(__canon, true);
            getFSM().SendEvent("death");
            saveScore();
            deadReceived = false;
        }
        else
        {
            deadReceived = true;
        }
    }

    /// <summary>
    /// The result of saveArcadeScore picks which end label is visible through alpha; shareGame
    /// later reads newHighScoreFinPartie.alpha to decide whether the screenshot shows the
    /// new-high-score badge.
    /// </summary>
    protected void saveScore()
    {
        int score = __castedController.getScore();
        if (scoreFinPartie != null)
        {
            scoreFinPartie.text = "SCORE " + score;
        }
        bool newHighScore = SavedInfosManager.getInstance().saveArcadeScore(score);
        if (newHighScore)
        {
            highScoreFinPartie.alpha = 0;
            newHighScoreFinPartie.alpha = 1;
        }
        else
        {
            highScoreFinPartie.text = "HIGHSCORE " + SavedInfosManager.getInstance().getArcadeHighscore();
            highScoreFinPartie.alpha = 1;
            newHighScoreFinPartie.alpha = 0;
        }

        if (ScoreloopManager.getInstance().isConnected())
        {
            SavedInfosManager.getInstance().saveArcadeToWeb(score, false);
        }
    }

    /// <summary>
    /// While popups remain, the scene name is stored and endPopNotif calls back once the count
    /// reaches zero. Help and pause are disabled on both paths.
    /// </summary>
    public void onLevelEnded(string _newLevel)
    {
        if (__nbNotifsPop == 0)
        {
            __levelTermineEnAttente = string.Empty;
            NGUITools.SetActive(__canon, true);
            // Only the name is stored here; loadNextLevel loads the scene under this name.
            __currentLevelName = _newLevel;
            int id = __manager.getCurrentLevel().getId();
            // The complete label shows the raw id while the title shows id + 1, e.g. id 2 gives
            // "2" and "3 / count".
            levelcomplete.text = Localization.instance.Get("arcade_level_complete").Replace("[id_level]", id.ToString());
            titleLabel.text = Localization.instance.Get("arcade_current_level").Replace("[id_level]", (id + 1) + " / " + __manager.getNbLevel());
            getFSM().SendEvent("next_level");
            SoundsManager.instance.playSound(SoundsManager.SOUNDS_LEVEL_DONE, 0.1f);
        }
        else
        {
            __levelTermineEnAttente = _newLevel;
        }

        disableHelp();
        disablePause();
    }

    protected void loadNextLevel()
    {
        StartCoroutine(loadScene(__currentLevelName));
    }

    protected void openScoreLoop()
    {
        ScoreloopManager.getInstance().connect(connectResult);
    }

    /// <summary>
    /// A successful connect uploads the current score, because saveScore uploads only when a
    /// connection already exists.
    /// </summary>
    protected void connectResult(bool _result)
    {
        if (_result)
        {
            greechecker.check(true);
            SavedInfosManager.getInstance().saveArcadeToWeb(__castedController.getScore(), false);
        }
    }

    /// <summary>
    /// Converts the ball's world position to screen space through the game camera and back through
    /// this UI camera, so the popup sits over the ball. The colour follows the ball type, with blue
    /// for types not listed, and the scale is a third of the ball radius. Progress is refreshed
    /// even when no points were scored.
    /// </summary>
    public void onBilleDestroyed(Bille _bille, int _points)
    {
        if (_points > 0)
        {
            Vector2 billePosition = __camera.camera.WorldToScreenPoint(_bille.getPosition());
            Vector3 worldCoord = camera.ScreenToWorldPoint(billePosition);

            Color selectedColor = EnvConstants.BLUE_COLOR;
            switch (_bille.getType())
            {
                case TypeBille.RETARDEMENT :
                    selectedColor = EnvConstants.GREEN_COLOR;
                    break;
                case TypeBille.CLASSIQUE_3 :
                    selectedColor = EnvConstants.GREEN_COLOR;
                    break;
                case TypeBille.CLASSIQUE_5 :
                    selectedColor = EnvConstants.ORANGE_COLOR;
                    break;
                case TypeBille.CLASSIQUE_7 :
                    selectedColor = EnvConstants.RED_COLOR;
                    break;
            }

            popNotif("+" + _points, worldCoord, _bille.getRadius() / 3f, Color.white, selectedColor);
        }

        updateProgress();
    }

    public void onCombo(Bille _bille, int _points)
    {
        if (_points > 0)
        {
            SoundsManager.instance.playSound(SoundsManager.SOUNDS_COMBO, 0f);

            Vector2 billePosition = __camera.camera.WorldToScreenPoint(_bille.getPosition());
            Vector3 worldCoord = camera.ScreenToWorldPoint(billePosition);

            popNotif(Localization.instance.Get("arcade_combo") + "\n+" + _points, worldCoord, _bille.getRadius() / 3f, Color.white, EnvConstants.YELLOW_COLOR);
        }

        updateProgress();
    }

    /// <summary>
    /// bonus[3 - _nbBonus] maps _nbBonus 1 to bonus[2] and 3 to bonus[0], so _nbBonus must stay
    /// within 1 to 3. The full-set animation runs as a coroutine and does not delay the score
    /// refresh.
    /// </summary>
    public void onBonus(GameObject _bonus, int _nbBonus, bool _allBonus)
    {
        SoundsManager.instance.playSound(SoundsManager.SOUNDS_BONUS, 0f);

        Vector2 billePosition = __camera.camera.WorldToScreenPoint(_bonus.transform.position);
        Vector3 worldCoord = camera.ScreenToWorldPoint(billePosition);

        popNotif(Localization.instance.Get("arcade_bonus") + "\n+1", worldCoord, 1, Color.white, EnvConstants.BLUE_COLOR);

        this.bonus[3 - _nbBonus].gameObject.SendMessage("OnPress", true);

        if (_allBonus)
        {
            StartCoroutine(popAllBonus());
        }

        updateScore();
    }

    /// <summary>
    /// After 0.35 s, shows the collected animation for slot _id and restarts it.
    /// </summary>
    protected IEnumerator checkBonus(int _id)
    {
        yield return new WaitForSeconds(0.35f);
        NGUITools.SetActive(bonusGot[_id].gameObject, true);
        bonusGot[_id].Reset();

    }

    /// <summary>
    /// Activates every bonus sprite, then one second later pops the all-bonus message 30 screen
    /// pixels above bonus[1]. It adds no points itself; updateScore only redraws the label from the
    /// controller's score.
    /// </summary>
    protected IEnumerator popAllBonus()
    {
        yield return new WaitForSeconds(0.35f);

        foreach (UISprite sprite in bonus)
        {
            sprite.gameObject.SendMessage("OnActivate", true);
        }

        yield return new WaitForSeconds(1);

        SoundsManager.instance.playSound(SoundsManager.SOUNDS_BONUS_PERFECT, 0f);
        Vector2 position = camera.camera.WorldToScreenPoint(bonus[1].transform.position);
        position.y += 30;
        Vector3 goPosition = camera.ScreenToWorldPoint(position);
        popNotif(Localization.instance.Get("arcade_bonus_all") + "\n+" + Constants.ALL_BONUS_POINTS, goPosition, 1.5f, EnvConstants.YELLOW_COLOR, EnvConstants.BLUE_COLOR);

        updateScore();
    }

    /// <summary>
    /// Shrinks whichever got or missed markers are showing, with a delay of 0.15 × i as i counts
    /// down from 2: the third entry starts at once, the second after 0.15 s and the first after
    /// 0.30 s.
    /// </summary>
    protected void hideBonusState()
    {
        int i = 2;
        foreach (UISpriteAnimation sprite in bonusGot)
        {
            if (sprite.gameObject.activeInHierarchy)
            {
                Hashtable args = new Hashtable();
                args.Add("scale", Vector3.zero);
                args.Add("time", 0.35f);
                args.Add("delay", 0.15f * i);
                args.Add("easetype", iTween.EaseType.easeInBack);
                iTween.ScaleTo(sprite.gameObject, args);
            }
            i--;
        }

        i = 2;
        foreach (UISpriteAnimation sprite in bonusMissed)
        {
            if (sprite.gameObject.activeInHierarchy)
            {
                Hashtable args = new Hashtable();
                args.Add("scale", Vector3.zero);
                args.Add("time", 0.35f);
                args.Add("delay", 0.15f * i);
                args.Add("easetype", iTween.EaseType.easeInBack);
                iTween.ScaleTo(sprite.gameObject, args);
            }
            i--;
        }
    }

    /// <summary>
    /// Returns the bonus row to its starting look: blue sprites, with the got and missed animations
    /// rewound and hidden.
    /// </summary>
    protected void reinitBonus()
    {
        foreach (UISprite sprite in bonus)
        {
            sprite.color = EnvConstants.BLUE_COLOR;
        }

        foreach (UISpriteAnimation sprite in bonusGot)
        {
            sprite.Reset();
            NGUITools.SetActive(sprite.gameObject, false);
        }

        foreach (UISpriteAnimation sprite in bonusMissed)
        {
            sprite.Reset();
            NGUITools.SetActive(sprite.gameObject, false);
        }
    }

    /// <summary>
    /// Runs when a popup is destroyed or the canon blink stops. The count is clamped at zero, so
    /// extra calls cannot drive it negative. A pending death is retried first; otherwise a stored
    /// level end, or the "-1" arcade completion, is replayed once no popup remains.
    /// </summary>
    protected void endPopNotif()
    {
        __nbNotifsPop--;
        if (__nbNotifsPop < 0)
        {
            __nbNotifsPop = 0;
        }

        if (!deadReceived)
        {
            if (!__levelTermineEnAttente.Equals(string.Empty) && __nbNotifsPop == 0)
            {
                if (__levelTermineEnAttente.Equals("-1"))
                {
                    onArcadeComplete();
                }
                else
                {
                    onLevelEnded(__levelTermineEnAttente);
                }
                // Cleared after the replay; onLevelEnded has already cleared it when it ran, and
                // this also covers onArcadeComplete.
                __levelTermineEnAttente = string.Empty;
            }
        }
        else
        {
            onDeath();
        }
    }

    /// <summary>
    /// Spawns the "notif" prefab under this object, colours it, multiplies its prefab scale by
    /// _scale and attaches OnDestroySendMessage, so endPopNotif runs when the popup goes away. The
    /// counter rises here to match.
    /// </summary>
    protected void popNotif(string _content, Vector3 _position, float _scale, Color _textcolor, Color _effectcolor)
    {
        GameObject popPrefab = (GameObject)Resources.Load("notif");
        GameObject go = NGUITools.AddChild(gameObject, popPrefab);
        UILabel notif = go.GetComponentInChildren<UILabel>();
        notif.text = _content;
        notif.color = _textcolor;
        notif.effectColor = _effectcolor;
        go.transform.position = _position;
        go.transform.localScale = go.transform.localScale * _scale;
        OnDestroySendMessage message = go.AddComponent<OnDestroySendMessage>();
        message.target = gameObject;
        message.message = "endPopNotif";

        __nbNotifsPop++;
    }

    /// <summary>
    /// Uses the "bbdozer" prefab with a delegate callback instead of popNotif, so it raises
    /// __nbNotifsPop itself. addBubble adds a second popup and one bomb, which makes two
    /// endPopNotif calls in total.
    /// </summary>
    public void onBubbledozer()
    {
        SoundsManager.instance.playSound(SoundsManager.SOUNDS_BBDOZER, 0f);

        Vector2 position = camera.camera.WorldToScreenPoint(bbDozerAnchor.transform.position);
        Vector3 goPosition = camera.ScreenToWorldPoint(position);

        GameObject popPrefab = (GameObject)Resources.Load("bbdozer");
        GameObject go = NGUITools.AddChild(gameObject, popPrefab);
        UILabel notif = go.GetComponentInChildren<UILabel>();
        notif.text = Localization.instance.Get("arcade_bbdozer");
        notif.color = Color.white;
        notif.effectColor = EnvConstants.RED_COLOR;
        go.transform.position = goPosition;
        OnDestroySendMessage message = go.AddComponent<OnDestroySendMessage>();
        message.action = endPopNotif;

        addBubble();
        updateBombeDisplay();

        __nbNotifsPop++;
    }

    /// <summary>
    /// Grants one bomb with a popup 30 screen pixels above the bomb icon; the bomb count label
    /// changes only when updateBombeDisplay runs.
    /// </summary>
    public void addBubble()
    {
        Vector2 position = camera.camera.WorldToScreenPoint(bombeIcon.transform.position);
        position.y += 30;
        Vector3 goPosition = camera.ScreenToWorldPoint(position);

        popNotif(Localization.instance.Get("arcade_bombe_go"), goPosition, 0.7f, Color.white, EnvConstants.BROWN_COLOR);
        __nbBombes++;
    }

    /// <summary>
    /// If this was the last bomb, the display update switches the selection back to the "3" ball.
    /// </summary>
    public void onBombeShot(Bille _bille)
    {
        __nbBombes--;
        updateBombeDisplay();

        Vector2 position = __camera.camera.WorldToScreenPoint(_bille.getPosition());
        Vector3 worldCoord = camera.ScreenToWorldPoint(position);

        popNotif(Localization.instance.Get("arcade_boum"), worldCoord, _bille.getRadius() * 1.3f, Color.white, EnvConstants.BROWN_COLOR);
    }

    /// <summary>
    /// With no bombs, the icon is dimmed, the count is hidden and the collider is removed so the
    /// container cannot be pressed, and a bomb selection falls back to "3". With bombs, a widget
    /// collider is added back.
    /// </summary>
    public void updateBombeDisplay()
    {
        nbBombes.text = "x" + __nbBombes;

        if (__nbBombes <= 0)
        {
            bombeIcon.alpha = 0.4f;
            if (__billeId.Equals("bombe"))
            {
                this.setBubble("3");
            }

            BoxCollider col = bombeContainer.GetComponent<BoxCollider>();
            if (col != null)
            {
                Destroy(col);
            }

            nbBombes.alpha = 0;
        }
        else
        {
            bombeIcon.alpha = 1;
            NGUITools.AddWidgetCollider(bombeContainer);
            nbBombes.alpha = 1;
        }
    }

    /// <summary>
    /// Maps the id to an engine ball type and an index into bubbles, then sends OnActivate true to
    /// that bubble and false to the others. "bombe" with no bombs left falls back to "3". An id not
    /// listed leaves the engine type unchanged but still stores the id and activates bubbles[0].
    /// </summary>
    public void setBubble(string _id)
    {
        int activeBubble = 0;
        __billeId = _id;

        switch (_id)
        {
            case "3":
                GameUICtrl.Engine.setBilleType(TypeBille.CLASSIQUE_3);
                activeBubble = 0;
                break;
            case "5":
                GameUICtrl.Engine.setBilleType(TypeBille.CLASSIQUE_5);
                activeBubble = 1;
                break;
            case "7":
                GameUICtrl.Engine.setBilleType(TypeBille.CLASSIQUE_7);
                activeBubble = 2;
                break;
            case "3_ret":
                GameUICtrl.Engine.setBilleType(TypeBille.RETARDEMENT);
                activeBubble = 3;
                break;
            case "bombe":
                if (__nbBombes > 0)
                {
                    GameUICtrl.Engine.setBilleType(TypeBille.BOMBE);
                    activeBubble = 4;
                }
                else
                {
                    GameUICtrl.Engine.setBilleType(TypeBille.CLASSIQUE_3);
                    activeBubble = 0;
                    __billeId = "3";
                }
                break;
        }

        int i = 0;
        foreach (GameObject go in bubbles)
        {
            go.SendMessage("OnActivate", (i == activeBubble), SendMessageOptions.DontRequireReceiver);
            i++;
        }
    }

    /// <summary>
    /// Defers with the "-1" marker while popups remain; endPopNotif replays it.
    /// </summary>
    public void onArcadeComplete()
    {
        if (__nbNotifsPop > 0)
        {
            __levelTermineEnAttente = "-1";
        }
        else
        {
            getFSM().SendEvent("end_game");
            levelcomplete.text = Localization.instance.Get("arcade_completed");
            SoundsManager.instance.playSound(SoundsManager.SOUNDS_LEVEL_DONE, 0f);
        }
    }

    /// <summary>
    /// For each remaining life, 0.8 s apart, shrinks a heart starting from lifes[2] and adds
    /// Constants.LIFE_POINTS, so two lives add twice that amount. getNbVies is read again on each
    /// pass. When any life was counted it waits one more second, then saves the score and advances
    /// the FSM.
    /// </summary>
    public IEnumerator animateBonusLife()
    {
        int nbAnim = 0;
        for (int i = 0; i < __castedController.getNbVies(); i++)
        {
            nbAnim++;

            if (i > 0)
            {
                yield return new WaitForSeconds(0.8f);
            }

            GameObject lifeGO = lifes[2 - i];
            Hashtable args = new Hashtable();
            args.Add("scale", Vector3.zero);
            args.Add("time", 0.45f);
            args.Add("easetype", iTween.EaseType.easeInBack);
            iTween.ScaleTo(lifeGO, args);

            Vector2 position = camera.camera.WorldToScreenPoint(lifeGO.transform.position);
            position.y += 30;
            Vector3 goPosition = camera.ScreenToWorldPoint(position);
            popNotif(Localization.instance.Get("arcade_bonus_vie") + "\n+" + Constants.LIFE_POINTS, goPosition, 1.4f, EnvConstants.RED_COLOR, Color.white);

            SoundsManager.instance.playSound(SoundsManager.SOUNDS_STAR, 0f);

            __castedController.addScorePoints(Constants.LIFE_POINTS);
            updateScore();
        }

        if (nbAnim > 0)
        {
            yield return new WaitForSeconds(1);
        }

        saveScore();
        gameFSMNext();
    }

    public void openLeadboard()
    {
        if (ScoreloopManager.getInstance().isConnected())
        {
            ScoreloopManager.getInstance().openArcadeRankings();
        }
    }

    /// <summary>
    /// Swaps in the screenshot header and hides the end popup and help before sharing; success and
    /// failure both call endShare to restore them.
    /// </summary>
    public void shareGame()
    {
        NGUITools.SetActive(topScreenshot, true);
        NGUITools.SetActive(newHighScoreScreenshot.gameObject, newHighScoreFinPartie.alpha > 0);
        NGUITools.SetActive(topStdContainer, false);
        NGUITools.SetActive(endPopup, false);
        NGUITools.SetActive(helpButton, false);
        ScoreloopManager.getInstance().share(string.Empty, MainUICtrl.SHARE_SCREEN_SIZE, endShare, endShare);
    }

    public void endShare(string _res)
    {
        NGUITools.SetActive(topScreenshot, false);
        NGUITools.SetActive(topStdContainer, true);
        NGUITools.SetActive(endPopup, true);
        NGUITools.SetActive(helpButton, true);
    }

    /// <summary>
    /// Same swap for the pause screen, restored by endSharePause on either outcome.
    /// </summary>
    public void sharePause()
    {
        NGUITools.SetActive(pausePopup, false);
        NGUITools.SetActive(helpButton, false);
        ScoreloopManager.getInstance().share(string.Empty, MainUICtrl.SHARE_SCREEN_SIZE, endSharePause, endSharePause);
    }

    public void endSharePause(string _res)
    {
        NGUITools.SetActive(pausePopup, true);
        NGUITools.SetActive(helpButton, true);
    }
}
