using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameEngine
{
	public enum State
	{
		IN_GAME
	}
	
    protected Canon __canon;

	// Les billes qui sont sur le terrain et immobiles.
    protected ArrayList __staticsBilles;
	
	// La bille en déplacement
	protected MovingBille __movingBille;
	
	// Table associant un nom de billes a chaque Bille (contruit lors de l'ajout des billes dans __staticsBilles)
	protected Dictionary<string,Bille> __mapBilles;
    
    protected State __state;
	
	// le canon est-il actif
	protected bool __canonEnabled;
	
	// Indice pour garder une trace des noms des billes lancées.
	protected int __numBille;
	
	// Le gameController, pour notifier de la fin d'un tour.
	protected GameController __gameController;
	
	// type de la bille a lancer
    protected TypeBille __nextBilleType;

	protected bool __touchingDeathTrigger;
	protected Vector3 __touchedTriggerNormal;
	
	protected string __lastBilleName = string.Empty;

	//Action pour un bonus a ajouter
	protected Action __bonusCallback;
	
	protected float __margeZ = 100;

	public struct BonusDestruction
	{
		public float time;
		public GameObject bonusObject;
		public bool isGot;
	}
	//Dictionnaire destructions en attente < bonus, temps restant >
	protected Dictionary<string,BonusDestruction> __bonusEnd;
	
	protected Transform __bonusPt;
	
	protected List<Vector3> __bonusPossiblePositions;
	
	// Pour le tir temporisé
	protected float __touchLimitUp;
	protected float __touchLimitDown;
	protected GameObject __temporizedCanon;
	protected GameObject __temporizedExtremiteCanon;
	protected float __temporizedFireDestination = -1;
	protected bool __temporizedFireActive = false;
	protected string __temporizedName = string.Empty;
	
	
	// Liste des collisions avec la bille pendant le tour
	protected List<Collision> __collisions;
	
	// Gestionnaire des effets
	protected EffectsManager __effectsManager;
	
	// Decrementations en attente
	protected List<DelayedDecrement> __delayedDecrement;

	public GameEngine ()
	{
		// The last engine built becomes the one returned by GetInstance.
		instance = this;
		TypeBillesInfos.Init();

        __canon = new Canon();
        __staticsBilles = new ArrayList();
        __mapBilles = new Dictionary<string,Bille>();
		__bonusEnd = new Dictionary<string,BonusDestruction>();
		
		__collisions = new List<Collision>();
		
		__effectsManager = new EffectsManager();
		__delayedDecrement = new List<DelayedDecrement> ();
	}
	
    protected static GameEngine instance = null;
	
	public void setCanon(GameObject _canon, string _path, int _numJoueur)
	{
		__canon.setCanon(_canon, _path);
		setZoom(__margeZ);
		setTouchZone(__margeZ, _numJoueur);
	}
	
	protected void setTouchZone(float _margeZ,int _numJoueur)
	{
		GameObject camera = GameObject.Find("GameCamera");
		__bonusPt = GameObject.Find("Terrain/TouchZone/Pt"+_numJoueur).transform;
	
		// The touch band runs from the screen height of the bonus point up to the top of the
		// screen, less the camera margin and 20 more pixels.
		__touchLimitUp = Screen.height-_margeZ -20;
		__touchLimitDown = camera.camera.WorldToScreenPoint(__bonusPt.position).y;
		
	}
	
	public bool isPointInTouchZone(Vector2 _touchPt)
	{
		
		if(_touchPt.y >= __touchLimitDown && _touchPt.y <= __touchLimitUp)
		{
			return true;
		}
		else if(_touchPt.y <= __touchLimitDown)
		{
			// Below the band, only a horizontal strip centred on the screen counts, of half-width
			// 0.8 times the lower limit in pixels.
			if(_touchPt.x > Screen.width*0.5f - __touchLimitDown*0.8f
				&& _touchPt.x < Screen.width*0.5f + __touchLimitDown*0.8f)
			{
				return true;
			}
		}
		return false;
	}
	
	public GameObject getCanon()
	{
		return __canon.getCanonGO();
	}
	
	public void setZoom(float _margeZ)
	{
		GameObject camera = GameObject.Find("GameCamera");
		GameObject zoomObject = GameObject.Find("Terrain/ZoomObject");
		
		float xmin = 100000;
		float xmax = -100000;
		float zmin = 100000;
		float zmax = -100000;
		
		MeshRenderer r = zoomObject.GetComponent<MeshRenderer>();
		xmin = r.bounds.min.x;
		xmax = r.bounds.max.x;
		zmin = r.bounds.min.z + zoomObject.transform.position.z;
		zmax = r.bounds.max.z + zoomObject.transform.position.z;
		
		// This is the share of the screen height left after the margin. For example, a margin of
		// 100 on a 1000 px screen gives 0.9.
		float EcartYpercent = (1-(_margeZ / Screen.height));
		
		float screenRatio = ((float)Screen.height)/Screen.width;
		
		// The orthographic size is half the view height. Width is converted through the aspect
		// ratio, and depth is enlarged so it fits in the part of the screen above the margin. For
		// example, a half-depth of 20 with 0.9 gives 22.2.
		float sizeX = (xmax-xmin)*0.5f * screenRatio;
		float sizeZ = (zmax-zmin)*0.5f * (1/EcartYpercent) ;
		
		float orthosize = Mathf.Max(sizeX,sizeZ);
		
		Transform canon = __canon.getCanonGO().transform.parent.transform;
		
		// The camera is moved from the cannon by the view size along z, scaled by the cosine of
		// the cannon heading, so a cannon rotated 180° gets its view on the opposite side.
		camera.transform.position = new Vector3(canon.position.x,10,canon.position.z + orthosize*Mathf.Cos(canon.eulerAngles.y* Mathf.Deg2Rad));
		camera.transform.eulerAngles = new Vector3(camera.transform.eulerAngles.x,canon.eulerAngles.y,camera.transform.eulerAngles.z);
		
		TypeBillesInfos.SetBillesRotation(canon.eulerAngles.y);
		
		camera.camera.orthographicSize = orthosize;
	}
	
	public void loadStaticBilles()
	{
		// Recupération des billes dans le terrain
		GameObject terrainBilles = GameObject.Find("/StaticBilles");

		if(terrainBilles != null)
		{
			Transform sbs = terrainBilles.transform;

			// Parcours de tous les fils de "StaticBilles", et ajout de chacun dans la map avec le nom "Pere_Fils"
			foreach(Transform child in sbs.GetComponentsInChildren<Transform>())
			{
				string name = child.name;
				// Expected names look like "Bille_<type>_..._<hits>". For classic marbles the last
				// field is the hit count; other types take their count from their type.
				if(name.StartsWith("Bille"))
				{
					string[] splittedName = name.Split('_');
					string typeBilleName = splittedName[1];
					
					TypeBille tBille = TypeBillesInfos.GetTypeFromString(typeBilleName);
					
					int nbCoups = 0;
					if(TypeBillesInfos.IsClassicBille(tBille))
					{
						nbCoups = int.Parse(splittedName[splittedName.Length-1]);
					}
					else
					{
						nbCoups = TypeBillesInfos.GetNbCoups(tBille);
					}
					
					// The marble is unparented before "StaticBilles" is destroyed below; otherwise
					// it would be destroyed along with its parent.
					child.parent = null;

					
					Bille b = new Bille(child.gameObject,name,child.localScale.x, child.position.x,child.position.z,nbCoups,nbCoups,tBille);
					
					// On remet la billes dans l'axe du canon
					Transform canon = __canon.getCanonGO().transform.parent.transform;
					// Only the y rotation is changed, so marbles placed in the scene face the same
					// way as the cannon.
					b.getGameObject().transform.eulerAngles = new Vector3(b.getGameObject().transform.eulerAngles.x,
						canon.eulerAngles.y,b.getGameObject().transform.eulerAngles.z);
					
					addNewStaticBille(b);
				}
			}
			GameObject.Destroy(terrainBilles);
		}
	}

	public static GameEngine GetInstance()
	{
        return instance;
    }

    public void reinit()
	{
        destroyBilles();
        __state = State.IN_GAME;
		__numBille = 0;
		__canonEnabled = false;
        __canon.reinit();
		
		__touchingDeathTrigger = false;
		
		// Bonuses are looked up by name from the scene root, so they must still be unparented when
		// reinit runs.
		foreach(string name in __bonusEnd.Keys)
		{
			GameObject.Destroy(GameObject.Find("/"+name));
		}
		__bonusEnd.Clear();
		
		__temporizedFireActive = false;
		
		__collisions.Clear();
		
		__effectsManager.reinit();
		__delayedDecrement.Clear ();
    }

	public void reinitCanon()
	{
		__canon.reinit();
	}

    protected void newGame()
    {
        destroyBilles();
        __canon.reinit();
        __state = State.IN_GAME;
    }
	
    /// <summary>
    /// Marbles are destroyed immediately, not at the end of the frame, so a new game can reuse the
    /// names at once.
    /// </summary>
    protected void destroyBilles()
    {
        foreach (Bille b in __staticsBilles)
        {
            b.destroyImmediate();
        }

		if(__movingBille != null)
		{
			__movingBille.destroyImmediate();
		}
		__movingBille = null;
        __staticsBilles.Clear();
		__mapBilles.Clear();
    }

    public void update(float _dt)
    {
        switch (__state)
        {
		case State.IN_GAME:
			updateInGame(_dt);
			break;

        default:
            break;
        }
    }

    protected void updateInGame(float _dt)
    {
        // on vérifie les collisions.
        manageCollisions();
		
		__effectsManager.update (Time.time);
		
		// DECRs EN ATTENTE
		ArrayList delayedDecrToTreat = new ArrayList (__delayedDecrement);
		foreach(DelayedDecrement dec in delayedDecrToTreat)
		{
			if(dec.time < Time.time && __mapBilles.ContainsKey(dec.billeName))
			{
				Bille bill = __mapBilles[dec.billeName];
				decrBille(bill);
				__delayedDecrement.Remove(dec);
			}
			
		}

        // Gestion des billes
        if (__movingBille != null)
        {
            if (__movingBille.isMoving())
            {
                // On met a jour la bille
                __movingBille.update(_dt);

                if (__movingBille.isStopping())
                {
					if(__movingBille.isBomb())
					{
						// Instanciation du bord de l'explosion
						GameObject bord = (GameObject)GameObject.Instantiate(TypeBillesInfos.GetBordPattern());
						bord.transform.position = __movingBille.getGameObject().transform.position;
						bord.transform.localScale = __movingBille.getGameObject().transform.localScale;
						bord.name = "Bord_"+Time.time;
						GameObject fadeBord = bord.transform.FindChild("bille").gameObject;
						Material[] mats = fadeBord.renderer.materials;
						mats[0].color = __movingBille.getTextureObject().renderer.materials[0].color;
						fadeBord.renderer.materials = mats;
						
						Vector3 smallestScale = new Vector3(24,bord.transform.localScale.y,24);
						// The border effect grows from zero to 24 on x/z, which is twice the blast
						// reach of 12 used below and so matches it as a diameter.
						Effect sEBord = new ScaleTweenTransformation(bord,null,TweenEquation.EASE_OUT,Vector3.zero,smallestScale);
						__effectsManager.addEffect(sEBord,0.5f,retardEndEffectBord);
						
						Color newColBord = fadeBord.renderer.materials[0].color;
						newColBord.a = 0;
						Effect cEBord = new ColorTweenTransformation(fadeBord,null,TweenEquation.EASE_IN,fadeBord.renderer.materials[0].color,newColBord);
						__effectsManager.addEffect(cEBord,0.5f);
						
						
						// DIMiNUTION DE LA TAILLE ET DE LA COULEUR DE LA BILLE ORIGINELLE
						// ZOOM DE VIEILLISSEMENT
						Effect sE = new ScaleTweenTransformation(__movingBille.getGameObject(),__movingBille,TweenEquation.LINEAR,
							__movingBille.getGameObject().transform.localScale,Vector3.zero);
						// On retarde l'application de la destruction/(de la liberation?)
						__effectsManager.addEffect(sE,0.3f,retardEndEffectMoving);
						
						// FADE DE DISPARITION
						Color newCol = __movingBille.getTextureObject().renderer.materials[0].color;
						newCol.a = 0;
						Effect cE = new ColorTweenTransformation(__movingBille.getGameObject(),__movingBille,TweenEquation.EASE_IN,
							__movingBille.getTextureObject().renderer.materials[0].color,newCol);
						__effectsManager.addEffect(cE,0.3f);
						
						// ATTENTE DE LA PROPAGATION DE LA VAGUE
						List<Bille> touched = getTouchedBilles(__movingBille.getPosition(),Constants.BOMB_RADIUS);
						
						// PRECALCUL DES TEMPS POUR DIMINUTION ETAGEES
						float[] precalcul = new float[21];
						// Table of ease-out values for 21 evenly spaced distance ratios, so a ring
						// of marbles starts shrinking in step with the expanding border effect.
						for(int i =0;i <= 20;i++)
						{
							float ratio = (float)i/20;
							precalcul[i] = TweenEquations.EaseOut(ratio,0,1);
						}
						foreach(Bille b in touched)
						{
							// The distance is measured to the near edge of the touched marble.
							// getTouchedBilles only returns marbles with centre distance under 12
							// plus their radius, so dist stays below 12 and pcm below 20. For
							// example, dist 6 gives 0.5, index 10 and a wait of EaseOut(0.5)*0.5
							// s.
							float dist = (b.getPosition() - __movingBille.getPosition()).magnitude - b.getRadius();
							float distPourcent = dist / Constants.BOMB_RADIUS;
							int pcm = (int)(distPourcent * 20);
							float diminuTime = precalcul[pcm];
							float wait = diminuTime * 0.5f;
							DelayedDecrement dec = new DelayedDecrement();
							dec.billeName = b.getName();
							dec.time = Time.time + wait;
							__delayedDecrement.Add(dec);
						}
						
						__movingBille.stop();
						// On retire la bille de la liste des billes en mouvements/de la table de correspondance.
						__mapBilles.Remove(__movingBille.getName());
						// on note que la bille doit se destroy
						__movingBille.willDestroy();
						
						// On notifie au gamecontroller la fin du mouvement de la bille.
						__gameController.billeStop(__movingBille);
						
					}
					else
					{
						// On calcule le diamètre max de la bille
						float diametreMax = getDiametreMax(__movingBille, __staticsBilles);
						
						// on vérifie si un bonus a été touché.
						ArrayList keyArray = new ArrayList(__bonusEnd.Keys);
	            		foreach (string nom in keyArray)
	            		{
							BonusDestruction destruct = __bonusEnd[nom];
							GameObject bonusGameo = destruct.bonusObject;
							// Half of BONUS_SIZE is the bonus radius, so d is the distance from the
							// marble centre to the bonus edge.
							float d = ((bonusGameo.transform.position - __movingBille.getPosition()).magnitude) - Constants.BONUS_SIZE*0.5f;
							
							if(d <= diametreMax*0.5f)
							{
								// The growth tween runs for 0.01*diametreMax seconds and scales
								// linearly, so the edge reaches the bonus after dist/rayonContact
								// of that time. For example, diametreMax 6, radius 1 and d 2 give
								// rayonContact 2, distContact 0.06, dist 1 and a contact after
								// 0.03 s.
								float rayonContact = diametreMax*0.5f - __movingBille.getRadius();
								float distContact = 0.01f*diametreMax;
								float dist = (d-__movingBille.getRadius());
								float timeContact = dist*distContact/rayonContact;
								// The bonus is only marked as got and its deadline moved to the
								// contact time; the BONUS END loop below collects it once that
								// time passes.
								__bonusEnd[nom] = new BonusDestruction{time=(Time.time + timeContact),bonusObject=__bonusEnd[nom].bonusObject,isGot=true};
							}
						}
						
	                    // stop() runs before the marble joins the static list, so it is no longer
	                    // updated as moving while it grows.
	                    __movingBille.stop();
						
						// on ajoute cette position aux billes statiques.
	                    __staticsBilles.Add(__movingBille);

	                    // Effet de grossissement		
						Effect se = new ScaleTweenTransformation(__movingBille.getGameObject(),__movingBille, TweenEquation.LINEAR,__movingBille.getGameObject().transform.localScale,Vector3.one*diametreMax);
						// The duration is proportional to the final size, so every marble grows at
						// the same rate of 100 diameter units per second.
						__effectsManager.addEffect(se,0.01f*diametreMax,billeStopAfterEffect);
						
						SoundsManager.instance.playSound(SoundsManager.SOUNDS_BUBBLE_GROW);
					}
                }
                
            }
        }
		
		// BONUS END
		ArrayList bonusEnd = new ArrayList(__bonusEnd.Keys);
		foreach(string name in bonusEnd)
		{
			BonusDestruction bd = __bonusEnd[name];
			// An expired bonus that was not got is destroyed and reported as missed. One that was
			// got is collected at its contact time, and getBonus removes it from the dictionary.
			if(bd.time < Time.time )
			{
				if(!bd.isGot)
				{
					GameObject.Destroy(bd.bonusObject);
					__bonusEnd.Remove(name);
					__gameController.bonusMissed();
				}
				else
				{
					getBonus(bd.bonusObject);
				}
			}
		}
		
		
        // Gestion du canon
        if (__canonEnabled)
        {
            __canon.update(_dt);
        }
		
		// Gestion du tir temporisé
		manageTemporizedFire(_dt);
	}
	
	/// <summary>
	/// __movingBille is cleared only when the growth effect ends, so fire() stays blocked until the
	/// marble has reached its final size.
	/// </summary>
	protected void billeStopAfterEffect(Effect _effect)
	{
		__movingBille = null;
		__gameController.billeStop(_effect.getBille());
	}
	
	protected void billeDestroyAfterEffect(Effect _effect)
	{
      	_effect.getBille().destroy();
	}
	
	public void fire()
    {
        if (__state == State.IN_GAME)
        {
            if (__movingBille == null)
            {
				if(__canonEnabled)
				{
					__gameController.billeThrow();
					
					__canon.fire();
	            	float x = __canon.getExtremiteCanon().x;
					float z = __canon.getExtremiteCanon().z;
					// Every launch path uses a speed of 30 along the cannon direction.
					Vector3 initSpeed = __canon.getDirection() * Constants.LAUNCH_SPEED;
					
					// On genere l'identifiant de la bille, en concatenant le prefixe et le numéro.
					__numBille++;
					__lastBilleName = getNextBilleName();

					// On créer la Bille des maintenant pour récupérer son nombre de points de vie.
					int nbCoup = TypeBillesInfos.GetNbCoups(__nextBilleType);
					__movingBille = new MovingBille(__lastBilleName,initSpeed,x,z,nbCoup,nbCoup,__nextBilleType);
					
					// On ajoute la bille à nos tables
					addNewBille(__movingBille);
				}
            }
        }
    }
	
	/// <summary>
	/// This overload aims an arbitrary cannon object and uses the given name, so it does not touch
	/// __numBille. It does not check __canonEnabled.
	/// </summary>
	public void fire(float _canonRot, string _name, GameObject _canon, GameObject _extremiteCanon)
	{
		if(__movingBille == null)
		{
			__gameController.billeThrow();
			
			_canon.transform.localEulerAngles = new Vector3(_canon.transform.localEulerAngles.x,
				_canonRot,_canon.transform.localEulerAngles.z);
			
			float x = _extremiteCanon.transform.position.x;
			float z = _extremiteCanon.transform.position.z;
			Vector3 initSpeed = _canon.transform.TransformDirection(Vector3.forward) * Constants.LAUNCH_SPEED;
			
			__lastBilleName = _name;

			// On créer la Bille des maintenant pour récupérer son nombre de points de vie.
			int nbCoup = TypeBillesInfos.GetNbCoups(__nextBilleType);
			__movingBille = new MovingBille(_name,initSpeed,x,z,nbCoup,nbCoup,__nextBilleType);
			
			// On ajoute la bille à nos tables
			addNewBille(__movingBille);
		}
	}
	
	
	public void fireTemporized(float _canonRot, string _name, GameObject _canon, GameObject _extremiteCanon)
	{
		Debug.Log("FIRE TEMPORIZED : " + _canonRot);
		if(__movingBille == null)
		{
			__temporizedFireDestination = _canonRot;
			__temporizedName = _name;
			__temporizedCanon = _canon;
			__temporizedExtremiteCanon = _extremiteCanon;
			
			// The turn direction comes from the sign of the target angle, which assumes the cannon
			// starts from the side opposite the target.
			__canon.setSensRotation((int)Mathf.Sign(_canonRot));
			
			__temporizedFireActive = true;
		}
	}
	
	protected void manageTemporizedFire(float _dt)
	{
		if(__temporizedFireActive)
		{
			// Euler y is read in 0..360 and moved to -180..180 so it can be compared with the
			// signed target.
			float canonRot = __temporizedCanon.transform.localEulerAngles.y;
			if(canonRot > 180)
			{
				canonRot -= 360;
			}
			int sensRot = __canon.getSensRotation();
			canonRot += sensRot*_dt * Canon.COEFF_SPEED;
			
			bool fire = false;
			
			// The shot fires on the frame the rotation reaches or passes the target, and the angle
			// is then set exactly to the target so the shot does not depend on the frame length.
			if(sensRot == -1 && canonRot <= __temporizedFireDestination)
			{
				fire = true;
			}
			if(sensRot == 1 && canonRot >= __temporizedFireDestination)
			{
				fire = true;
			}
			
			if(fire)
			{
				__gameController.billeThrow();
				
				__temporizedCanon.transform.localEulerAngles = new Vector3(__temporizedCanon.transform.localEulerAngles.x,
					__temporizedFireDestination,__temporizedCanon.transform.localEulerAngles.z);
				
				
				float x = __temporizedExtremiteCanon.transform.position.x;
				float z = __temporizedExtremiteCanon.transform.position.z;
				Vector3 initSpeed = __temporizedCanon.transform.TransformDirection(Vector3.forward) * Constants.LAUNCH_SPEED;
				
				__lastBilleName = __temporizedName;
	
				// On créer la Bille des maintenant pour récupérer son nombre de points de vie.
				int nbCoup = TypeBillesInfos.GetNbCoups(__nextBilleType);
				__movingBille = new MovingBille(__temporizedName,initSpeed,x,z,nbCoup,nbCoup,__nextBilleType);
				
				// On ajoute la bille à nos tables
				addNewBille(__movingBille);
				
				__temporizedFireActive = false;
			}
			else
			{
				__temporizedCanon.transform.localEulerAngles = new Vector3(__temporizedCanon.transform.localEulerAngles.x,
					canonRot,__temporizedCanon.transform.localEulerAngles.z);
			}
			
		}
	}
	
	
	/// <summary>
	/// Grows the radius in 0.01 steps until the sphere overlaps any collider outside the "bonus"
	/// and "Ignore Raycast" layers, and returns the diameter. For example, radius 1 with the
	/// nearest obstacle 1.5 from the centre takes 50 steps and returns 3.0. The loop has no step
	/// limit, so it ends only when something is within reach.
	/// </summary>
	protected float getDiametreMax(MovingBille _movingBille, ArrayList _staticsBilles)
	{
		float rayon = _movingBille.getRadius();
		
		Vector3 centre = _movingBille.getPosition();
		
		int layerMask = ~((1 << LayerMask.NameToLayer("bonus")) | (1 << LayerMask.NameToLayer("Ignore Raycast")));
		while(!Physics.CheckSphere(centre,rayon,layerMask))
		{

			rayon+= Constants.RADIUS_STEP;
		}
		return rayon*2;
	}
	
	protected void manageCollisions()
	{

		if(__movingBille != null)
		{
			// Si il y a des collisions pendant le tour, on gere l'impact.
			if(__collisions.Count == 1)
			{
				Collision col = __collisions[0];
				
				// on récupère le vecteur normal à la collision.
				Vector3 n = Vector3.zero;
				foreach(ContactPoint p in col.contacts)
				{
					n += p.normal;
				}
				n.Normalize();
				
				// The death trigger is excluded so that backing out of the overlap does not treat
				// the trigger as an obstacle.
				int layerMask = ~((1 << LayerMask.NameToLayer("bonus")) | 
				                  (1 << LayerMask.NameToLayer("Ignore Raycast")) |
								  (1 << LayerMask.NameToLayer("DeathTrigger")));
				Vector3 pos = __movingBille.getPosition();
				float radius = __movingBille.getRadius();
				// The marble is pushed back along its incoming direction in steps of 0.03, at most
				// 20 steps (0.6 units), so it no longer overlaps before it is reflected.
				for(int i = 0 ; Physics.CheckSphere(pos,radius,layerMask) && i < 20; i++)
				{
					pos -= __movingBille.getSpeed().normalized*0.03f;
				}
				__movingBille.moveTo(pos.x,pos.z);

				__movingBille.collideWith(n);
				
				// Si le collider touche a une bille, on la retire 1 "point de vie".
				string billeName = col.collider.name;
				if(billeName.StartsWith("Bille"))
				{
					Bille b = getBilleByName(billeName);
					b.decrNum();
					if(b.getNumber() <= 0)
					{
						destroyBille(b);
						__gameController.billeDestroyed(b);
					}
				}
				
				// destroyBille can call back into the controller, so __movingBille is checked
				// again before it is used.
				if(__movingBille != null)
				{
					// on vérifie la mort de la bille.
					// RE-VERIFICATION avant la fin de la frame pour palier à l'impact avec un autre collider.
					float normalSpeedDot = Vector3.Dot(__touchedTriggerNormal,__movingBille.getSpeed()); 
					if(__touchingDeathTrigger && normalSpeedDot < 0)
					{
						death();
					}
				}
			}
			// S'il y a plusieurs collisions (coin de bord touché) on somme les normales dos a dos.
			else if(__collisions.Count > 1)
			{
				Vector3 n = new Vector3(0,0,0);
				
				foreach(Collision col in __collisions)
				{
					string billeName = col.collider.name;
					if(billeName.StartsWith("Bille"))
					{
						Bille b = getBilleByName(billeName);
						b.decrNum();
						
						if(b.getNumber() <= 0)
						{
							destroyBille(b);
							__gameController.billeDestroyed(b);
						}
					}
					
					Vector3 n2 = Vector3.zero;
					foreach(ContactPoint p in col.contacts)
					{
						n2 += p.normal;
					}
					n2.Normalize();
					n += n2;
				}

				n.Normalize();
				
				// destroyBille can call back into the controller, so __movingBille is checked
				// again before it is used.
				if(__movingBille == null)
				{
					__collisions.Clear();
					return;
				}
				int layerMask = ~((1 << LayerMask.NameToLayer("bonus")) | 
				                  (1 << LayerMask.NameToLayer("Ignore Raycast")) |
								  (1 << LayerMask.NameToLayer("DeathTrigger")));
				Vector3 pos = __movingBille.getPosition();
				float radius = __movingBille.getRadius();
				// This back-off has no step limit, unlike the single-collision case.
				while(Physics.CheckSphere(pos,radius,layerMask))
				{
					pos -= __movingBille.getSpeed().normalized*0.03f;
				}
				__movingBille.moveTo(pos.x,pos.z);
				
				__movingBille.collideWith(n);
				
				// on vérifie la mort de la bille.
				// RE-VERIFICATION avant la fin de la frame pour palier à l'impact avec un autre collider.
				float normalSpeedDot = Vector3.Dot(__touchedTriggerNormal,__movingBille.getSpeed()); 
				if(__touchingDeathTrigger && normalSpeedDot < 0)
				{
					death();
				}
			}
		}
		
		// The list holds one frame of collisions; it is filled by addColision from physics
		// callbacks and handled here on the next update.
		__collisions.Clear();
	}

	public void addColision(GameObject _obj, Collision _collision)
	{
		// On ajoute la collision à notre liste.
		if(_collision.collider.name.StartsWith("Jeton"))
		{	
			Vector3 normale = Vector3.zero;
			Vector3 contactPoint = Vector3.zero;
			foreach(ContactPoint p in _collision.contacts)
			{
				normale += p.normal;
				contactPoint += p.point;
			}
			normale.Normalize();
			contactPoint/=_collision.contacts.Length;
			if (_collision.collider.attachedRigidbody != null) {
			    _collision.collider.attachedRigidbody.AddForceAtPosition(-normale * __movingBille.getSpeed().magnitude * 0.5f, contactPoint, ForceMode.Impulse);
    		}
			
			
		}
		else if(_collision.collider.name.StartsWith("Roulette"))
		{	
			Vector3 normale = Vector3.zero;
			Vector3 contactPoint = Vector3.zero;
			foreach(ContactPoint p in _collision.contacts)
			{
				normale += p.normal;
				contactPoint += p.point;
			}
			normale.Normalize();
			contactPoint/=_collision.contacts.Length;
			_collision.collider.attachedRigidbody.AddForceAtPosition(-normale * __movingBille.getSpeed().magnitude * 0.5f, contactPoint, ForceMode.Impulse);
		}
		
		__collisions.Add(_collision);
	}
	
	protected void death()
	{
		// Si la bille était une bombe, elle auto-destruit les obstacles détruits
		if(__movingBille.isBomb())
		{
			// Instanciation du bord de l'explosion
			GameObject bord = (GameObject)GameObject.Instantiate(TypeBillesInfos.GetBordPattern());
			bord.transform.position = __movingBille.getGameObject().transform.position;
			bord.transform.localScale = __movingBille.getGameObject().transform.localScale;
			bord.name = "Bord_"+Time.time;
			GameObject fadeBord = bord.transform.FindChild("bille").gameObject;
			Material[] mats = fadeBord.renderer.materials;
			mats[0].color = __movingBille.getTextureObject().renderer.materials[0].color;
			fadeBord.renderer.materials = mats;
			
			Vector3 smallestScale = new Vector3(24,bord.transform.localScale.y,24);
			Effect sEBord = new ScaleTweenTransformation(bord,null,TweenEquation.EASE_OUT,Vector3.zero,smallestScale);
			__effectsManager.addEffect(sEBord,0.5f,retardEndEffectBord);
			
			Color newColBord = fadeBord.renderer.materials[0].color;
			newColBord.a = 0;
			Effect cEBord = new ColorTweenTransformation(fadeBord,null,TweenEquation.EASE_IN,fadeBord.renderer.materials[0].color,newColBord);
			__effectsManager.addEffect(cEBord,0.5f);
			
			
			// DIMiNUTION DE LA TAILLE ET DE LA COULEUR DE LA BILLE ORIGINELLE
			// ZOOM DE VIEILLISSEMENT
			Effect sE = new ScaleTweenTransformation(__movingBille.getGameObject(),__movingBille,TweenEquation.LINEAR,
				__movingBille.getGameObject().transform.localScale,Vector3.zero);
			// On retarde l'application de la destruction/(de la liberation?)
			__effectsManager.addEffect(sE,0.3f,retardEndEffectMoving);
			
			// FADE DE DISPARITION
			Color newCol = __movingBille.getTextureObject().renderer.materials[0].color;
			newCol.a = 0;
			Effect cE = new ColorTweenTransformation(__movingBille.getGameObject(),__movingBille,TweenEquation.EASE_IN,
				__movingBille.getTextureObject().renderer.materials[0].color,newCol);
			__effectsManager.addEffect(cE,0.3f);
			
			// BILLES DECRS
			// ON ATTEND LA PROPAGATION
			List<Bille> touched = getTouchedBilles(__movingBille.getPosition(),Constants.BOMB_RADIUS);
			
			float[] precalcul = new float[21];
			for(int i =0;i <= 20;i++)
			{
				float r = (float)i/20;
				precalcul[i] = TweenEquations.EaseOut(r,0,1);
			}
			
			foreach(Bille b in touched)
			{
				float d = (b.getPosition() - __movingBille.getPosition()).magnitude - b.getRadius();
				float distPourcent = d / Constants.BOMB_RADIUS;
				int pcm = (int)(distPourcent * 20);
				float diminuTime = precalcul[pcm];
				float wait =  (diminuTime * 0.5f);
				DelayedDecrement dec = new DelayedDecrement();
				dec.billeName = b.getName();
				dec.time = Time.time + wait;
				__delayedDecrement.Add(dec);
			}
			
			// stopDelayed is used instead of stop here, unlike the bomb that ends its run by
			// stopping on its own.
			__movingBille.stopDelayed();
			__mapBilles.Remove(__movingBille.getName());
			// on note que la bille doit se destroy
			__movingBille.willDestroy();
			
			// On notifie au gamecontroller la fin du mouvement de la bille.
			__gameController.billeStop(__movingBille);
		}
		else
		{	
			// On arrete la bille avant l'effet de couleur
			__movingBille.stopBille();
			Effect col = new ColorTweenTransformation(__movingBille.getGameObject(),__movingBille, TweenEquation.LINEAR,__movingBille.getTextureObject().renderer.materials[0].color, Color.grey);
			__effectsManager.addEffect(col,0.5f);
			
			__gameController.death();
			
			// On vide les collisions
			__collisions.Clear();
		}
	}
	
	public void checkDeath(Vector3 _triggerNormal)
	{

		// Si le produit scalaire de la vitesse avec la normale <= 0, la bille va vers le trigger
		float d = Vector3.Dot(_triggerNormal,__movingBille.getSpeed());
		if(d < 0) // peut etre egalite a 0 pour les sauts (dot == 0)
		{
			death();
		}
		// The trigger state is kept so manageCollisions can kill a marble that a bounce later
		// turns toward the trigger.
		__touchingDeathTrigger = true;
		__touchedTriggerNormal = _triggerNormal;
	}
	
	public void stopDeath()
	{
		__touchingDeathTrigger = false;
	}
	
	public void destroyBilleByName(string _nameBille)
	{
		destroyBille(__mapBilles[_nameBille]);
	}
	
	public void destroyMovingBille()
	{
		__mapBilles.Remove(__movingBille.getName());
		__movingBille.destroy();
		__movingBille = null;
		
	}
	
	public void destroyMovingBilleWithEffect()
	{
		if(__movingBille != null)
		{
			// On retire la bille de la liste des billes en mouvements/de la table de correspondance.
			__mapBilles.Remove(__movingBille.getName());

			Bille bille = __movingBille;
			Effect se = new ScaleTweenTransformation(bille.getGameObject(), bille,TweenEquation.LINEAR,bille.getGameObject().transform.localScale,bille.getGameObject().transform.localScale*1.2f);
			Color newCol = bille.getTextureObject().renderer.materials[0].color;
			newCol.a = 0;
			Effect ce = new ColorTweenTransformation (bille.getGameObject(), bille, TweenEquation.LINEAR, bille.getTextureObject().renderer.materials[0].color, newCol);
					
			__effectsManager.addEffect(se, 0.1f);
			__effectsManager.addEffect(ce, 0.1f,billeDestroyAfterEffect);	
			
			__movingBille = null;
		}

	}
	
	public void stopMovingBille()
	{
		__movingBille.stop();
	}
	
	protected void retardEndEffect(Effect _effect)
	{
		Bille mb = _effect.getBille();
		mb.destroy();
	}
	
	/// <summary>
	/// Clearing __movingBille here, when the shrink effect of an exploding moving marble ends, is
	/// what allows the next shot.
	/// </summary>
	protected void retardEndEffectMoving(Effect _effect)
	{
		Bille mb = _effect.getBille();
		mb.destroy();
		
		__movingBille = null;
	}
	
	protected void retardEndEffectBord(Effect _effect)
	{
		GameObject.Destroy(_effect.getGameObject());
	}
	
	public void decrBille(Bille _b)
	{
		_b.decrNum();
		
		if(_b.getNumber() <= 0)
		{
			destroyBille(_b);
			__gameController.billeDestroyed(_b);
		}
	}
	
	protected void destroyBille(Bille _b)
	{
		// On retire la bille de la liste des billes statiques/de la table de correspondance.
		__staticsBilles.Remove(_b);
		__mapBilles.Remove(_b.getName());
		_b.willDestroy();
		
		// Delayed marbles burst: a border effect grows to radius+2 beyond their size, and nearby
		// marbles are queued to lose a hit point in stages.
		if(_b.isRetard())
		{
			// Instanciation nouveaux effets d'elargissement
			GameObject bord = (GameObject)GameObject.Instantiate(TypeBillesInfos.GetBordPattern());
			bord.transform.position = _b.getGameObject().transform.position;
			bord.transform.localScale = _b.getGameObject().transform.localScale;
			bord.name = "Bord_"+Time.time;
			GameObject fadeBord = bord.transform.FindChild("bille").gameObject;
			Material[] mats = fadeBord.renderer.materials;
			mats[0].color = _b.getTextureObject().renderer.materials[0].color;
			fadeBord.renderer.materials = mats;
			
			Vector3 smallestScale = new Vector3(bord.transform.localScale.x+4,bord.transform.localScale.y,bord.transform.localScale.z+4);
			Effect sEBord = new ScaleTweenTransformation(bord,null,TweenEquation.EASE_OUT,Vector3.zero,smallestScale);
			__effectsManager.addEffect(sEBord,0.5f,retardEndEffectBord);
			
			Color newColBord = fadeBord.renderer.materials[0].color;
			newColBord.a = 0;
			Effect cEBord = new ColorTweenTransformation(fadeBord,null,TweenEquation.EASE_IN,fadeBord.renderer.materials[0].color,newColBord);
			__effectsManager.addEffect(cEBord,0.5f);
			
			
			// DIMiNUTION DE LA TAILLE ET DE LA COULEUR DE LA BILLE ORIGINELLE
			// ZOOM DE VIEILLISSEMENT
			Effect sE = new ScaleTweenTransformation(_b.getGameObject(),_b,TweenEquation.LINEAR,
				_b.getGameObject().transform.localScale,Vector3.zero);
			// On retarde l'application de la destruction/(de la liberation?)
			__effectsManager.addEffect(sE,0.3f,retardEndEffect);
			
			// FADE DE DISPARITION
			Color newCol = _b.getTextureObject().renderer.materials[0].color;
			newCol.a = 0;
			Effect cE = new ColorTweenTransformation(_b.getGameObject(),_b,TweenEquation.EASE_IN,
				_b.getTextureObject().renderer.materials[0].color,newCol);
			__effectsManager.addEffect(cE,0.3f);
						
			// ON RECUPERE LES BILLES TOUCHEES
			List<Bille> touched = getTouchedBilles(_b.getPosition(),_b.getRadius()+Constants.RETARD_RADIUS_INCREASE);
			
			
			// PRECALCUL DES TEMPS POUR DIMINUTION ETAGEES
			float[] precalcul = new float[21];
			for(int i =0;i <= 20;i++)
			{
				float ratio = (float)i/20;
				precalcul[i] = TweenEquations.EaseOut(ratio,0,1);
			}
			foreach(Bille b in touched)
			{
				// The same staging as the bomb, but the reach is radius+2. For example, radius 3
				// and an edge distance of 2.5 give 0.5, index 10.
				float dist = (b.getPosition() - _b.getPosition()).magnitude - b.getRadius();
				float distPourcent = dist / (_b.getRadius()+Constants.RETARD_RADIUS_INCREASE);
				int pcm = (int)(distPourcent * (20));
				float diminuTime = precalcul[pcm];
				float wait =  (diminuTime *0.5f);
				DelayedDecrement dec = new DelayedDecrement();
				dec.billeName = b.getName();
				dec.time = Time.time + wait;
				__delayedDecrement.Add(dec);
			}
			
			
			
		}
		// Sinon on applique l'effet standard
		else
		{
			// ZOOM DE SURTIPLICATION
			Effect se = new ScaleTweenTransformation(_b.getGameObject(),_b,TweenEquation.LINEAR,
				_b.getGameObject().transform.localScale,_b.getGameObject().transform.localScale*1.2f);
			// DIMiNUTION DE LA COULEUR
			Color newCol = _b.getTextureObject().renderer.materials[0].color;
			newCol.a = 0;
			Effect ce = new ColorTweenTransformation(_b.getGameObject(),_b,TweenEquation.LINEAR,
				_b.getTextureObject().renderer.materials[0].color,newCol);
				
			// On ajoute les effets et on retarde la destrucion de l'etape suivante jusqu'a la fin des effets
			__effectsManager.addEffect(se,0.15f);
			// The marble object is destroyed only when the fade ends; it is already out of the
			// static list and the name table.
			__effectsManager.addEffect(ce,0.15f,billeDestroyAfterEffect);	
		}
	}
	
	// Méthode pour récuperer le nom d'une bille (concaténation du prefixe + numéro)
	protected string getNextBilleName()
	{
		return "Bille_" + __numBille;
	}
	
	// Méthode pour ajouter la bille lancée
	protected void addNewBille(Bille _bille)
	{
		// Dictionary.Add throws if the name is already present, so marble names must be unique
		// until they are removed.
		__mapBilles.Add(_bille.getName(),_bille);
		// The last marble may have gone while in the death trigger, which sends no OnTriggerExit.
		__touchingDeathTrigger = false;
	}
	
	public void addNewStaticBille(Bille _bille)
	{
		__staticsBilles.Add(_bille);
		__mapBilles.Add(_bille.getName(),_bille);
	}
	
	// Méthode qui renvoi une Bille a partir de son nom
	protected Bille getBilleByName(string _name)
	{
		return __mapBilles[_name];
	}

    public void enableCanon()
    {
		__canonEnabled = true;
        __canon.enable();
    }

    public void disableCanon()
    {
		__canonEnabled = false;
        __canon.disable();
    }

    /// <summary>
    ///  GET & SET
    /// </summary>
	public void setGameController(GameController _controller)
	{
		__gameController = _controller;
	}

    public Dictionary<string, Bille> getBilles()
    {
        return __mapBilles;
    }

	public int getNumBille()
	{
		return __numBille;
	}

	public void setNumBille(int _num)
	{
		__numBille = _num;
	}

    public float getCanonRot()
    {
        return __canon.getAngle();
    }

	public string getLastBilleName()
	{
		return __lastBilleName;
	}
	
	protected List<Bille> getTouchedBilles(Vector3 _pos, float _radius)
	{
		List<Bille> outList = new List<Bille>();
		foreach(Bille b in __staticsBilles)
		{
			float d = (b.getPosition() - _pos).magnitude;
			// A marble counts as touched when its disc overlaps the circle of the given radius.
			if(d <  (_radius + b.getRadius()))
			{
				outList.Add(b);
			}
		}
		return outList;
	}

    public void setBilleType(TypeBille _typeBille)
	{
		__nextBilleType = _typeBille;
	}

    public TypeBille getBilleType()
    {
        return __nextBilleType;
    }
	
	public void setMarge(float _margeZ)
	{
		__margeZ = _margeZ;
	}
	
	
	public void getBonus(GameObject _bonus)
	{
		__bonusEnd.Remove(_bonus.name);
		__gameController.bonusGot(_bonus);
		GameObject.Destroy(_bonus);
	}

	/// <summary>
	/// Builds a grid of possible bonus centres with a pitch of one bonus diameter. It scans upward
	/// from the bonus point, going right then left along each row until a border or death trigger
	/// is hit. The scan stops at the first row whose starting cell is blocked.
	/// </summary>
	public void preCalculateBonus()
	{
		__bonusPossiblePositions = new List<Vector3>();

		float diametre = Constants.BONUS_SIZE;
		float zPlateau = __bonusPt.position.z;
		Vector2 pos = new Vector2(__bonusPt.position.x,__bonusPt.position.z) + diametre*0.5f*Vector2.up;
		
		bool end = false;
		
		int layerMask = (1 << LayerMask.NameToLayer("Bords"))|(1 << LayerMask.NameToLayer("DeathTrigger"));
		
		while(!end)
		{
			Vector2 pos2 = pos + diametre*0.5f*Vector2.right;
			// The capsule spans y from -3 to 7 around height 2, so it detects borders whatever
			// their height.
			Vector3 pos3 = new Vector3(pos2.x,2.0f,pos2.y);
			
			if(Physics.CheckCapsule(pos3-Vector3.up*5.0f,pos3+Vector3.up*5.0f,diametre*0.5f,layerMask))
			{
				end = true;
			}
			else
			{
				bool end2 = false;
				while(!end2)
				{
					if(Physics.CheckCapsule(pos3-Vector3.up*5.0f,pos3+Vector3.up*5.0f,diametre*0.5f,layerMask))
					{
						end2 = true;
					}
					else
					{
						__bonusPossiblePositions.Add(pos3);
					}
					pos3+=diametre*Vector3.right;
				}
				
				pos3 = new Vector3(pos.x,2.0f,pos.y) - diametre*0.5f*Vector3.right;
				end2 = false;
				while(!end2)
				{
					if(Physics.CheckCapsule(pos3-Vector3.up*5.0f,pos3+Vector3.up*5.0f,diametre*0.5f,layerMask))
					{
						end2 = true;
					}
					else
					{
						__bonusPossiblePositions.Add(pos3);
					}
					pos3-=diametre*Vector3.right;
				}
				
				pos+=diametre*Vector2.up;
			}
		}
	}
	
	public void addBonus(string _name, float _length)
	{
		int nbIt = 20;
		float diametre = Constants.BONUS_SIZE;
		int layerMask = ~((1 << LayerMask.NameToLayer("Ignore Raycast")) | (1 << LayerMask.NameToLayer("DeathTrigger")));
		
		System.Random rng = new System.Random();
		// A random candidate is redrawn while it overlaps anything except "Ignore Raycast" and the
		// death trigger, up to 20 times. If all tries are occupied, no bonus is created. An empty
		// candidate list makes Next return 0 and the indexing throw.
		int posIndex = rng.Next(__bonusPossiblePositions.Count);
		
		Vector3 bonusPos = __bonusPossiblePositions[posIndex];
		int it = 0;
		while(Physics.CheckCapsule(bonusPos,bonusPos,diametre*0.5f-0.1f,layerMask) && it < nbIt)
		{
			posIndex = rng.Next(__bonusPossiblePositions.Count);
			bonusPos = __bonusPossiblePositions[posIndex];
			
			it++;
		}
		
		if(!Physics.CheckCapsule(bonusPos,bonusPos,diametre*0.5f-0.1f,layerMask))
		{
			GameObject go = (GameObject)GameObject.Instantiate(TypeBillesInfos.GetBonusPattern());
			go.name = _name;
			
			go.transform.position = bonusPos;
			
			// On efface le bonus si il n'est pas attrapé au bout de _length secondes
			BonusDestruction destr;
			destr.bonusObject = go;
			destr.isGot = false;
			// The bonus name is the dictionary key and also the GameObject name; reinit finds it
			// through "/"+name, so the name must be unique and the object must be at the root.
			destr.time = Time.time+_length;
			__bonusEnd.Add(_name,destr);
		}
	}
	
	public Vector3 getMovingBilleSpeed()
	{
		return __movingBille.getSpeed();
	}
	
	public void moveMovingBille(float x, float y)
	{
		__movingBille.moveTo(x,y);
	}
	
	public bool isBilleMoving()
	{
		return __movingBille != null;
	}
	
	/// <summary>
	/// A scheduled loss of one hit point, keyed by marble name so it has no effect once that marble
	/// is gone from the table.
	/// </summary>
	public struct DelayedDecrement
	{
		public float time;
		public string billeName;
	};

}
