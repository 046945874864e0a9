/*
 * Loads a flat list of arcade levels from XML and walks through them with a cursor. Each level
 * element becomes a Level subclass chosen by its objectifType attribute, built with no World.
 * reset puts the cursor on the first level. getNextLevel moves the cursor forward and gives null
 * once it is past the end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class ArcadeModeManager {
	protected List<Level> __levels;
	protected Level __currentLevel;
	protected int __currentLevelIndex;

	public ArcadeModeManager(string _xml){
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(_xml);
		
		XmlNode root = doc.DocumentElement;
		
		XmlNodeList levelsRoot = root.SelectNodes("level");
		__levels = new List<Level>();
		foreach (XmlNode levelNode in levelsRoot){
			string objectifType = levelNode.Attributes.GetNamedItem("objectifType").InnerText;
			Level level = null;
			int levelId = int.Parse(levelNode.Attributes.GetNamedItem("id").InnerText);
			string levelSceneName = levelNode.Attributes.GetNamedItem("scene").InnerText;			

			// An objectifType not listed below leaves level null, and that null is still inserted.
			switch(objectifType){			
				case "score":	
					int objectif = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam").InnerText);
					level = new LevelScore(levelId, levelSceneName, objectif, levelNode, null);
					break;
				case "survie":
					int survieNbCoups = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam").InnerText);
					level = new LevelSurvie(levelId, levelSceneName, survieNbCoups, levelNode, null);
					break;
				case "bille_survie":
					int survieNbCoupsBille = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam2").InnerText);
					string billeNameSurvie = levelNode.Attributes.GetNamedItem("objectifParam").InnerText;
					level = new LevelBilleSurvie(levelId, levelSceneName, billeNameSurvie, survieNbCoupsBille, levelNode, null);
					break;
				case "bille":
					string billeName = levelNode.Attributes.GetNamedItem("objectifParam").InnerText;
					level = new LevelBille(levelId, levelSceneName, billeName, levelNode, null);
					break;
				case "billes":
					string allBillesNames = levelNode.Attributes.GetNamedItem("objectifParam").InnerText;
					level = new LevelBilles(levelId, levelSceneName, allBillesNames, levelNode, null);
					break;
				case "nb_billes":
					int nbBilles = int.Parse(levelNode.Attributes.GetNamedItem("objectifParam").InnerText);
					level = new LevelNbBille(levelId, levelSceneName, nbBilles, levelNode, null);
					break;
			}
			
			// Insert at levelId needs ids that never exceed the current count. Ids 0,1,2 in order
			// fill indexes 0,1,2.
			__levels.Insert(levelId, level);
		}

		// Needs at least one level, since an empty list makes index 0 out of range.
		reset();
	}
	
	public void reset(){
		__currentLevel = __levels[0];
		__currentLevelIndex = 0;
	}
	
	public Level getNextLevel(){
		// The index keeps climbing on each call past the end, so later calls keep returning null
		// until reset.
		__currentLevelIndex++;
		if(__currentLevelIndex < __levels.Count){
			__currentLevel = __levels[__currentLevelIndex];
		}else{
			__currentLevel = null;
		}
		
		return __currentLevel;
	}
	
	public Level getCurrentLevel(){
		return __currentLevel;
	}
	
	public int getNbLevel(){
		return __levels.Count;
	}
}
