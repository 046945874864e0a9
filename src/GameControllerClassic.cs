/*
 * Runs the single-player game: the engine advances only while the controller is enabled, the
 * cannon is disabled on each throw and enabled again when a ball stops, and each destroyed ball is
 * counted in three counters that must stay in step. They are checked after each destruction and on
 * every getScore call; on a mismatch they are reset, a notice is shown, the controller is disabled
 * and death runs, which also fires the callback set through setDeathCallBack.
 */
using System;
using UnityEngine;

public class GameControllerClassic : GameController
{
	protected Action		__onDeath;
	protected Action		__onBilleDestroyed;
	/// <summary>
	/// The three counters change together on each destroyed ball; isScoreOk accepts them only while
	/// __score100 - 100 and -__scoreNeg both equal __score.
	/// </summary>
	protected int			__score		= 0;
	protected int			__score100	= 100;
	protected int			__scoreNeg	= 0;
	
	protected bool			__enabled	= true;
	
	public GameControllerClassic()
	{
		__score			= 0;
		__score100		= 100;
		__scoreNeg		= 0;
		__enabled		= true;
		
		initCanon();
		loadStaticBilles();
	}
	
	protected override void initCanon()
	{
		__terrain = GameObject.Find("Terrain");
		
		__terrainP1 = GameObject.Find("Terrain/P1");
		__terrainP2 = GameObject.Find("Terrain/P2");
		
		//sinon : 2 player -> instance 
		__terrainP1.SetActive(true);
		if(__terrainP2 != null)
			__terrainP2.SetActive(false);
		
		GameObject tmpCanonP2 = GameObject.Find("Terrain/Canons/P2");
		if(tmpCanonP2 != null)
			tmpCanonP2.SetActive(false);
		
		__gameEngine.setCanon(GameObject.Find("Terrain/Canons/P1/PtCanon/Canon"),"Terrain/Canons/P1/PtCanon/Canon",1);
		
		__gameEngine.enableCanon();
	}
	
	public override void update(float _dt)
	{
		if(__enabled)
		{
			__gameEngine.update(_dt);
		}
	}
	
	public override void billeStop(Bille _bille)
	{
		base.billeStop(_bille);
		if(__enabled)
			__gameEngine.enableCanon();
	}
	
	public override void billeDestroyed(Bille _bille)
	{
		if(__enabled)
		{
			base.billeDestroyed(_bille);
			
			__score++;
			__score100++;
			__scoreNeg--;
			
			if(__onBilleDestroyed != null)
				__onBilleDestroyed();
			
			checkScore();
		}
	}
	
	protected bool isScoreOk()
	{
		// Example after three destroyed balls: 103 - 100 = 3 and -(-3) = 3, both equal to a
		// __score of 3, so the check passes.
		int score100	= __score100 - 100;
		int scoreNeg	= -__scoreNeg;
		
		return ( __score == score100 && __score == scoreNeg );
	}
	
	protected void checkScore()
	{
		if(!isScoreOk())
		{
			__score		= 0;
			__score100	= 100;
			__scoreNeg	= 0;
			
			if(MainUICtrl.instance != null)
				MainUICtrl.instance.showLocalNotif("CHEATER = LOOSER");
			
			// Once disabled, update, billeThrow and billeDestroyed do nothing and billeStop no
			// longer enables the cannon.
			__enabled = false;
			death();
		}
	}

	public override void billeThrow ()
	{
		if(__enabled)
		{
			base.billeThrow ();
			__gameEngine.disableCanon();
		}
	}
	
	public override void death ()
	{
		base.death ();
		__gameEngine.disableCanon();
		if(__onDeath != null)
			__onDeath();
	}
	
	public void setDeathCallBack(Action _onDeath)
	{
		__onDeath = _onDeath;
	}
	
	public void setBilleDestroyedCallBack(Action _onBilleDestroyed)
	{
		__onBilleDestroyed = _onBilleDestroyed;
	}
	
	public int getScore()
	{
		checkScore();
		return __score;
	}
	
	public GameObject getTerrain()
	{
		return __terrain;
	}
}
