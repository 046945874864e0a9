/*
 * Base controller for the bubble game: it binds itself to the GameEngine singleton, turns touches
 * or Space into fire calls, and plays sounds on bille events that subclasses extend. It also reads
 * and writes levels as a <level> element holding <bubble> children. It checks a throw result in
 * the same format against the engine's live billes and calls alerteGenerale on any mismatch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class GameController
{
	////////////////////
	//    ATTRIBUTS   //
	////////////////////
	protected GameEngine __gameEngine;
	protected GameObject __terrain;
	protected GameObject __terrainP1;
	protected GameObject __terrainP2;
	protected GameObject __staticBilles;

	// Booléen pour savoir si les input utilisateur doivent être pris en compte
	protected bool __inputEnabled = true;






	////////////////////
	//  CONSTRUCTEUR  //
	////////////////////
	public GameController()
	{
		// The engine is fetched and given this controller first, because every later method works
		// through __gameEngine.
		__gameEngine = GameEngine.GetInstance();
		__gameEngine.setGameController(this);

		// If the object is absent, __staticBilles stays null and loadStaticBilles does nothing.
		GameObject goStaticBilles = GameObject.Find("Terrain/StaticBilles");
		if (goStaticBilles != null) {
			__staticBilles = goStaticBilles;
		}
	}





	////////////////////
	//     METHODES   //
	////////////////////
	public virtual void manageInput() {
		if (__inputEnabled)	{
			int nbDoigtsAppuyes = 0;

			// Gestion des multitouches
			foreach(Touch touch in Input.touches)
			{
				// Only fingers still on the screen and inside the engine's touch zone count.
				if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended && __gameEngine.isPointInTouchZone(touch.position)) {
					nbDoigtsAppuyes++;
				}
			}

			// fire is called once per frame however many fingers are down, and Space can add a
			// second call in the same frame.
			if (nbDoigtsAppuyes > 0) {
				__gameEngine.fire();
			}



			if (Input.GetKeyDown(KeyCode.Space)) {
				__gameEngine.fire();
			}
		}
	}


	public virtual void update(float _dt) {
		return;
	}

	public virtual void billeStop(Bille _bille) {
		if (_bille.getType() == TypeBille.BOMBE) {
			SoundsManager.instance.playSound(SoundsManager.SOUNDS_BOMBE_EXPLODE, 0f);
		}
	}
		

	public virtual void billeDestroyed(Bille _bille) {
		if (_bille.getType() == TypeBille.RETARDEMENT) {
			SoundsManager.instance.playSound(SoundsManager.SOUNDS_BULLE_RETARDEMENT, 0f);
		} else {
			SoundsManager.instance.playSound(SoundsManager.SOUNDS_BUBBLE_EXPLODE, 0f);
		}
	}

	public virtual void billeThrow() {		
		SoundsManager.instance.playSound(SoundsManager.SOUNDS_BUBBLE_THROWN, 0f);
	}
	

	public virtual void death() {
		SoundsManager.instance.playSound(SoundsManager.SOUNDS_DEATH, 0f);
	}

	protected virtual void initCanon() {
		// Virtuelle, les mode de jeu doivent faire apparaître les différents canons
	}

	public virtual void bonusGot(GameObject _bonus) {
		// Virtuelle, pour le mode arcade surtout
	}

	#region LoadLevel
	public void destroyLevel() {
		Debug.Log ("Destroy terrain");
		GameObject.Destroy(__terrain); // distroy du terrain et de tout ce qui est dedans
	}

	public void loadLevel(string _name, string _xml = "") {
		// _name is not used, and an empty string loads nothing.
		if (_xml != string.Empty) {
			loadLevelFromXML(_xml);
		}
	}

	protected void loadLevelFromXML(string _xml) {
		if (_xml != string.Empty) {
			XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(_xml);

			XmlNode levelNode = xmlDoc.DocumentElement;
			XmlAttributeCollection attributes = levelNode.Attributes;

			// One is added to the stored count, so nb_coups='10' gives setNumBille(11).
			int nbCoups = int.Parse(attributes.GetNamedItem("nb_coups").InnerText) + 1;
			__gameEngine.setNumBille(nbCoups);

			// The absolute path needs <level> as root. A bubble missing any read attribute makes
			// GetNamedItem return null and the access throw.
			XmlNodeList childNodes = levelNode.SelectNodes("/level/bubble");
			for (int i = 0; i < childNodes.Count; i++) {
				attributes = childNodes.Item(i).Attributes;
				string name = attributes.GetNamedItem("name").InnerText;
				// The invariant culture matches the '.' decimal point that saveLevelToXML writes.
				float x = float.Parse(attributes.GetNamedItem("x").InnerText, CultureInfo.InvariantCulture);
				float z = float.Parse(attributes.GetNamedItem("z").InnerText, CultureInfo.InvariantCulture);
				float diametre = float.Parse(attributes.GetNamedItem("diametre").InnerText, CultureInfo.InvariantCulture);
				int num = int.Parse(attributes.GetNamedItem("num").InnerText);

				// Every loaded bubble is built as CLASSIQUE_3 at Vector3.zero with 3 as its
				// initial number, and is stopped before the engine stores it.
				MovingBille bille = new MovingBille(name, Vector3.zero, diametre, x, z, num, 3, TypeBille.CLASSIQUE_3);

				bille.stop();

				__gameEngine.addNewStaticBille(bille);

			}
		}
	}

	public string saveLevelToXML() {
		string xml = string.Empty;

		// Writes the format loadLevelFromXML reads, with one bubble per live bille; type and
		// initial_num are fixed text.
		xml += "<level nb_coups='"+__gameEngine.getNumBille()+"' >";

		foreach (Bille bille in __gameEngine.getBilles().Values) {
			xml += "<bubble name='"+bille.getName()+"' x='" + bille.getX().ToString(CultureInfo.InvariantCulture) + "' z='" + bille.getZ().ToString(CultureInfo.InvariantCulture) + "' diametre='" + bille.getDiametre().ToString(CultureInfo.InvariantCulture) + "' num='" + bille.getNumber() + "' type='basic' initial_num='3' />";
		}

		xml += "</level>";

		return xml;
	}

	protected void checkThrowResult(string _xml) {
		XmlDocument xmlDocResult = new System.Xml.XmlDocument();
		xmlDocResult.XmlResolver = null;
		xmlDocResult.LoadXml(_xml);

		XmlNode levelNode = xmlDocResult.DocumentElement;

		// The result node's inner XML must itself be a single <level> document for
		// getBillesFromXML.
		XmlNode pathNode = levelNode.SelectSingleNode("/bubbledozer/launch/result");

		Hashtable billesFinales = getBillesFromXML(pathNode.InnerXml);

		// On compare les bulles finales avec les bulles vivantes
		bool alerte = false;
		Dictionary<string, Bille> billesVivantes = __gameEngine.getBilles();
		// First pass copies server values into billes found on both sides. With local {a,b} and
		// server {b,c}, b is copied and a raises the alert.
		foreach (Bille bille in billesVivantes.Values) {
			// Pour chaque bille qui est en vie, on regarde si elle est dans la liste des finales
			if (billesFinales.ContainsKey(bille.getName())) {
				// Si oui, on copie les valeurs du serveur en local
				bille.copyFrom((VirtualBille)billesFinales[bille.getName()]);
			} else {
				// Sinon, l'alerte générale est lancée
				alerte = true;
			}
		}

		// Second pass catches names present only in the server result, such as c above.
		foreach (string billeName in billesFinales.Keys) {
			// Pour chaque bille qui a survécu, on regarde si elle est déjà là
			if (!billesVivantes.ContainsKey(billeName)) {
				alerte = true;
			}
		}

		if (alerte) {
			alerteGenerale();
		}
	}

	public virtual void alerteGenerale() {
		Debug.Log ("/!\\ /!\\ /!\\   Alerte générale   /!\\ /!\\ /!\\");
	}

	protected Hashtable getBillesFromXML(string _xml) {
		Hashtable billesCrees = new Hashtable ();

		XmlDocument xmlDoc = new System.Xml.XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(_xml);

		XmlNode levelNode = xmlDoc.DocumentElement;
		XmlAttributeCollection attributes = levelNode.Attributes;

		XmlNodeList childNodes = levelNode.SelectNodes("/level/bubble");
		for (int i = 0; i < childNodes.Count; i++) {
			attributes = childNodes.Item(i).Attributes;
			string name = attributes.GetNamedItem("name").InnerText;
			float x = float.Parse(attributes.GetNamedItem("x").InnerText, CultureInfo.InvariantCulture);
			float z = float.Parse(attributes.GetNamedItem("z").InnerText, CultureInfo.InvariantCulture);
			float diametre = float.Parse(attributes.GetNamedItem("diametre").InnerText, CultureInfo.InvariantCulture);
			int num = int.Parse(attributes.GetNamedItem("num").InnerText);
			TypeBille type = TypeBille.CLASSIQUE_3;	// On pose la valeur de base
			
			VirtualBille bille = new VirtualBille (name, diametre, x, z, num, 3, type);
			// Hashtable.Add throws if two bubbles share a name.
			billesCrees.Add (name, bille);
		}

		return billesCrees;
	}

	protected void resetLevel() {
		__gameEngine.reinit();
	}

	protected void loadStaticBilles() {
		if (__staticBilles != null) {
			// Instantiate copies the active state, so the template is enabled just for the copy,
			// then hidden again. The copy lives at scene root before the engine loads it.
			__staticBilles.SetActive(true);
			
			GameObject cpy = (GameObject)GameObject.Instantiate(__staticBilles);
			
			cpy.name = "StaticBilles";
			cpy.transform.parent = null;
			
			__staticBilles.SetActive(false);
			
			__gameEngine.loadStaticBilles();
		}
	}
	#endregion
	

	public virtual void bonusMissed() {
	}

}
