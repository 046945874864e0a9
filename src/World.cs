/*
 * Builds one adventure world from its XML element. The id and name come from attributes, then each
 * level element becomes a Level subclass chosen by objectifType, with this World as its owner.
 * AdventureModeManager reads the levels back by index and uses the count to find the last regular
 * level and the bonus level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class World {
	protected int __id;
    protected List<Level> __levels;
    protected string __name;
    
	public World(XmlNode _rootNode){
		XmlAttributeCollection atts = _rootNode.Attributes;

		// AdventureModeManager uses this id as the world's list position and in its save keys.
		__id = int.Parse( atts.GetNamedItem("id").InnerText );
		__name = atts.GetNamedItem("name").InnerText;
     
		XmlNodeList levelRoots = _rootNode.SelectNodes("level");
		__levels = new List<Level>();
		foreach (XmlNode levelNode in levelRoots){
			string objectifType = levelNode.Attributes.GetNamedItem("objectifType").InnerText;
			Level level = null;
			int levelId = int.Parse(levelNode.Attributes.GetNamedItem("id").InnerText);
			string levelSceneName = levelNode.Attributes.GetNamedItem("scene").InnerText;

			// An objectifType not listed below leaves level null, and that null is still stored.
			switch(objectifType){			
				case "score":	
					int objectif = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam").InnerText);
					level = new LevelScore(levelId, levelSceneName, objectif, levelNode, this);
					break;
				case "survie":
					int survieNbCoups = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam").InnerText);
					level = new LevelSurvie(levelId, levelSceneName, survieNbCoups, levelNode, this);
					break;
				case "bille_survie":
					int survieNbCoupsBille = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam2").InnerText);
					string billeNameSurvie = levelNode.Attributes.GetNamedItem("objectifParam").InnerText;
					level = new LevelBilleSurvie(levelId, levelSceneName, billeNameSurvie, survieNbCoupsBille, levelNode, this);
					break;	
				case "bille":
					string billeName = levelNode.Attributes.GetNamedItem("objectifParam").InnerText;
					level = new LevelBille(levelId, levelSceneName, billeName, levelNode, this);
					break;
				case "billes":
					string allBillesNames = levelNode.Attributes.GetNamedItem("objectifParam").InnerText;
					level = new LevelBilles(levelId, levelSceneName, allBillesNames, levelNode, this);
					break;
				case "nb_billes":
					int nbBilles = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam").InnerText);
					level = new LevelNbBille(levelId, levelSceneName, nbBilles, levelNode, this);
					break;
			}
			
			// Insert at levelId needs ids that never exceed the current count. List position then
			// equals level id, which the save keys and getLevel rely on.
			__levels.Insert(levelId, level);
		}
	}

	/// <summary>
	/// The index is the list position, which equals the level id under the insert rule.
	/// </summary>
	public Level getLevel(int _levelIndex){
		return __levels[_levelIndex];
	}

	public int getId(){
		return __id;
	}
	
	public string getName(){
		return __name;
	}

	public List<Level> getLevels(){
		return __levels;
	}

	public int getNbLevels(){
		return __levels.Count;
	}
	
	public string ToString(){
		string result = __name + " : \n";
		foreach(Level level in __levels){
			result += level + "\n";
		}
		
		return result;
	}
		
	public int getTotalStars(){
		// Counts three stars per level, bonus level included, so 5 levels give 15.
		return __levels.Count * 3;
	}
}
