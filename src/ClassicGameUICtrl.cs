/*
 * Runs the classic-mode screen: it loads the "classic" scene, creates a fresh
 * GameControllerClassic whenever initController runs, and mirrors its score into the in-game,
 * pause, end and screenshot labels. On death the score is saved locally, uploaded when
 * ScoreloopManager reports a connection, and the FSM moves to the end screen. Sharing temporarily
 * swaps the visible containers, and its callbacks restore them.
 */
using UnityEngine;

public class ClassicGameUICtrl : GameUICtrl
{
    public UILocalize title;

    public GameObject topStdContainer;
    public GameObject topScreenshot;
    public UILabel scoreFinPartie;
    public UILabel highScoreFinPartie;
    public UILabel newHighScoreFinPartie;
    public UILabel scoreScreenshot;
    public UILabel newHighScoreScreenshot;
    public UILabel scorePause;
    public UILabel highscorePause;
    public UILabel scoreScreen;
    public UILabel highscoreScreen;
    public UIUniversalStick highscoreStick;
    public CheckGREEState greechecker;

    protected GameControllerClassic __castedController;
    public GameObject endPopup;
    public GameObject helpButton;

    protected void OnEnable()
    {
        title.key = "home_classic";
        title.Localize();
    }

    protected void initGame()
    {
        StartCoroutine(loadScene("classic"));
    }

    /// <summary>
    /// A new controller is created on every call, so the score always starts over, and the shot
    /// ball is reset to the 3 type.
    /// </summary>
    protected override void initController()
    {
        __controller = new GameControllerClassic();
        __castedController = (GameControllerClassic)__controller;
        __castedController.setDeathCallBack(onDeath);
        __castedController.setBilleDestroyedCallBack(updateScore);

        NGUITools.SetActive(__camera, false);
        getFSM().SendEvent("next");

        __canon = GameObject.Find("Terrain/Canons/P1");

        updateScore();
        updateHighScore();
        pause();
        GameUICtrl.Engine.setBilleType(TypeBille.CLASSIQUE_3);
    }

    protected override void play()
    {
        base.play();

        updateHighScore();
    }

    /// <summary>
    /// On the end popup Escape restarts, which also reinitialises the engine; elsewhere it toggles
    /// between pause and resume.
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
            restart();
        }
    }

    /// <summary>
    /// scorePause is filled before the base pause runs; its null check covers screens without a
    /// pause label.
    /// </summary>
    protected override void pause()
    {
        if (scorePause != null)
        {
            scorePause.text = __castedController.getScore().ToString();
        }

        base.pause();
    }

    protected void resume()
    {
        getFSM().SendEvent("resume");
    }

    protected void quit()
    {
        getFSM().SendEvent("quit");
    }

    /// <summary>
    /// The engine is reinitialised before the FSM receives restart.
    /// </summary>
    protected void restart()
    {
        GameUICtrl.Engine.reinit();
        getFSM().SendEvent("restart");
    }

    protected void onDeath()
    {
        death();
    }

    /// <summary>
    /// The result of saveClassicScore decides which end label shows through alpha, and shareGame
    /// reads newHighScoreFinPartie.alpha for the screenshot badge. The death event is sent last,
    /// after labels and saving.
    /// </summary>
    protected void death()
    {
        int score = __castedController.getScore();
        if (scoreFinPartie != null)
        {
            scoreFinPartie.text = "SCORE " + score;
        }
        bool newHighScore = SavedInfosManager.getInstance().saveClassicScore(score);
        if (newHighScore)
        {
            highScoreFinPartie.alpha = 0;
            newHighScoreFinPartie.alpha = 1;
        }
        else
        {
            highScoreFinPartie.text = "HIGHSCORE " + SavedInfosManager.getInstance().getClassicHighscore();
            highScoreFinPartie.alpha = 1;
            newHighScoreFinPartie.alpha = 0;
        }

        if (ScoreloopManager.getInstance().isConnected())
        {
            SavedInfosManager.getInstance().saveClassicToWeb(score, false);
        }

        getFSM().SendEvent("death");
    }

    protected void openScoreLoop()
    {
        ScoreloopManager.getInstance().connect(connectResult);
    }

    /// <summary>
    /// A successful connect uploads the current score, because death uploads only when a connection
    /// already exists.
    /// </summary>
    protected void connectResult(bool _result)
    {
        if (_result)
        {
            greechecker.check(true);
            SavedInfosManager.getInstance().saveClassicToWeb(__castedController.getScore(), false);
        }
    }

    /// <summary>
    /// Registered as the controller's ball-destroyed callback; keeps the screenshot header in step
    /// with the on-screen score.
    /// </summary>
    protected void updateScore()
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
        int score = SavedInfosManager.getInstance().getClassicHighscore();
        if (highscorePause != null)
        {
            highscorePause.text = score.ToString();
        }
        highscoreScreen.text = score.ToString();
        highscoreStick.reposition();
    }

    public void openLeadboard()
    {
        if (ScoreloopManager.getInstance().isConnected())
        {
            ScoreloopManager.getInstance().openClassicRankings();
        }
    }

    /// <summary>
    /// Both share callbacks go to endShare, which puts the standard header, end popup and help
    /// back.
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
