/*
 * Loads the adventure worlds from XML and keeps the player's progress in PlayerPrefs, with one key
 * per world and one per level. The constructor builds every World, then initAdventureSave writes
 * default keys for any world that has none yet. A world key holds 1 when the world is unlocked and
 * 0 otherwise. A level key holds -1 when locked, 0 when open with no stars, and after that the
 * best star count. setLevelNbStars records a result and then calls unlockNextLevel, which finds
 * the next level through getNextLevel and opens it through unlockLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class AdventureModeManager{
	/// <summary>
	/// List position is taken as the world id: getLevel, initAdventureSave and setLevelNbStars all
	/// index this list by id.
	/// </summary>
	protected List<World> __worlds;

	public AdventureModeManager(string _xml){
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(_xml);
		
		XmlNode root = doc.DocumentElement;
		
		XmlNodeList worldRoots = root.SelectNodes("world");
		__worlds = new List<World>();
		foreach (XmlNode worldNode in worldRoots){
			int worldId = int.Parse(worldNode.Attributes.GetNamedItem("id").InnerText);
			// Insert needs each id to be at most the current count. Ids 0,1,2 in file order land
			// at indexes 0,1,2.
			__worlds.Insert(worldId, new World(worldNode));
		}

		// Runs only after every world is parsed, because it reads the previous world's level list.
		initAdventureSave();
	}
	
	public string ToString(){
		string result = string.Empty;
		foreach(World world in __worlds){
			Debug.Log("WORLD " + world.getId() + " : " + PlayerPrefs.GetInt( "World_" + world.getId() ));
			foreach(Level level in world.getLevels()){
				Debug.Log("LEVEL " + level.getId() + " : " + PlayerPrefs.GetInt( "World_" + world.getId() + "_Level_" + level.getId() ));
			}
		}
		
		return result;
	}

	/// <summary>
	/// _worldIndex is a list position, which matches the world id when ids run from 0 without gaps.
	/// </summary>
	public Level getLevel(int _worldIndex, int _levelIndex){
		World world = __worlds[_worldIndex];
		if(world != null){
			return world.getLevel(_levelIndex);
		}
		
		return null;
	}
	
	protected void reinitSave(){
		// Wipes every PlayerPrefs key, not only the progress keys, before the defaults are written
		// again.
		PlayerPrefs.DeleteAll();
		
		foreach(World world in __worlds){
			PlayerPrefs.SetInt( "World_" + world.getId(), 0 );
			foreach(Level level in world.getLevels()){
				PlayerPrefs.SetInt( "World_" + world.getId() + "_Level_" + level.getId(), -1 );
			}	
		}
		// Overrides the loop's values so that the first world and its first level start open.
		PlayerPrefs.SetInt("World_0", 1);
		PlayerPrefs.SetInt("World_0_Level_0", 0);
		PlayerPrefs.Save();
	}

	protected void initAdventureSave(){
		foreach(World world in __worlds){			
			// Only worlds with no saved key are set up, so existing progress is kept. A world
			// added later is locked or opened from the progress already saved.
			if( !PlayerPrefs.HasKey( "World_" + world.getId() ) ){
				//On récupère la couche précédente pour savoir si on doit l'unlocker
				bool isUnlocked = false;
				//Couche 0 toujours unlocké
				if(world.getId() == 0){
					isUnlocked = true;
				}else{
					// The previous world was handled earlier in this same loop, so its level keys
					// already exist when they are read here.
					World worldPrec = __worlds[world.getId() -1 ];
					// Index count-2 is the last regular level, because the final level is the
					// bonus level. With 5 levels this reads level 3.
					Level lastLevelOfWorldPrec = worldPrec.getLevel( worldPrec.getNbLevels() -2 );
					//Si on a le dernier niveau de la couche précedente, on unlock la couche
					if(PlayerPrefs.GetInt( "World_" + worldPrec.getId() + "_Level_" + lastLevelOfWorldPrec.getId() ) > 0){
						isUnlocked = true;
					}
				}
				
				//Initialisation du monde
				if(!isUnlocked){
					PlayerPrefs.SetInt("World_" + world.getId(), 0);
				}else{
					//Init du monde
					PlayerPrefs.SetInt("World_" + world.getId(), 1);
				}
				
				//Initialisation des niveaux
				foreach(Level level in world.getLevels()){
					if(isUnlocked && level.getId()==0){
						//Si le premier niveau de la couche doit être unlocké, on le met a 0 au lieu de -1
						PlayerPrefs.SetInt( "World_" + world.getId() + "_Level_" + level.getId(), 0 );
					}else{
						//Pas de score pour ce level, on unlock pas le level
						PlayerPrefs.SetInt( "World_" + world.getId() + "_Level_" + level.getId(), -1 );
					}
				}
			}
		}
		
		// Guards the starting point for saves that already existed before this call.
		if(PlayerPrefs.GetInt("World_0") == 0){
			PlayerPrefs.SetInt("World_0", 1);
		}
		
		if(PlayerPrefs.GetInt("World_0_Level_0") == -1){
			PlayerPrefs.SetInt("World_0_Level_0", 0);
		}
		
		PlayerPrefs.Save();
	}

	public bool isWorldUnlocked(int _worldId){
		// A missing key reads as 0, so a world that was never saved counts as locked.
		return PlayerPrefs.GetInt("World_" + _worldId) == 1;
	}

	public bool isLevelUnlocked(int _worldId, int _levelId){
		// A missing key reads as 0 and so counts as open; -1 is the only locked value written
		// here.
		return PlayerPrefs.GetInt("World_" + _worldId + "_Level_" + _levelId) >= 0;
	}
	
	public int getLevelNbStars(int _worldId, int _levelId){
		// Returns -1 for a locked level and 0 for an open level with no stars yet.
		return PlayerPrefs.GetInt( "World_" + _worldId + "_Level_" + _levelId );
	}
	
	protected void unlockWorld(int _worldId){
		PlayerPrefs.SetInt( "World_" + _worldId, 1 );
		PlayerPrefs.Save();
	}

	public void unlockLevel(int _worldId, int _levelId){
		// Only a locked level is changed, so stars already earned are never reset to 0.
		if( isLevelUnlocked(_worldId, _levelId) == false){
			if( isWorldUnlocked(_worldId) == false){
				unlockWorld(_worldId);
			}
			
			PlayerPrefs.SetInt( "World_" + _worldId + "_Level_" + _levelId, 0 );
			PlayerPrefs.Save();
		}
	}

	//Return true if nbStars is > than what was previously set
	public bool setLevelNbStars(int _worldId, int _levelId, int _nbStars){
		// Only a better result is stored. Stored 1 and new 3 gives true and writes 3; stored 3 and
		// new 2 gives false and changes nothing.
		bool result = _nbStars > getLevelNbStars(_worldId, _levelId);
		
		if(result){
			PlayerPrefs.SetInt( "World_" + _worldId + "_Level_" + _levelId, _nbStars );
			
			//Unlock last level of the world if all other levels = 3 stars
			int lastLevel = PlayerPrefs.GetInt( "World_" + _worldId + "_Level_" + (__worlds[_worldId].getNbLevels() - 1) );
			if( lastLevel == -1 && _nbStars == 3){
				bool unlockLastLevel = true;
				// Checks indexes 0 to count-2 as level ids. With 5 levels, levels 0 to 3 must all
				// hold 3 stars.
				for(int i = 0; i < __worlds[_worldId].getNbLevels() - 1; i++){
					if(getLevelNbStars(_worldId, i) != 3){
						unlockLastLevel = false;
					}
				}
				
				if(unlockLastLevel){
					PlayerPrefs.SetInt("World_" + _worldId + "_Level_" + (__worlds[_worldId].getNbLevels() - 1), 0);
				}
			}
			
			
			// Opens the following level, or the next world's first level after the last regular
			// one. unlockLevel saves on its own, and the Save below covers the star write.
			unlockNextLevel(_worldId, _levelId);
			PlayerPrefs.Save();
		}
		
		return result;
	}
	
	public Level getNextLevel(Level _level){
		Level result = null;
		int levelId = _level.getId();
		// Both the last regular level and the bonus level lead to the next world. With 5 levels,
		// ids 3 and 4 return level 0 of the next world, and in the last world they return null.
		// _level must belong to a World; arcade levels are built without one.
		if(levelId >= _level.getWorld().getNbLevels() - 2){
			int worldId = _level.getWorld().getId();
			if(worldId < __worlds.Count - 1){
				result = getLevel(worldId + 1, 0);
			}else{
				result = null;
			}
		}else{
			result = _level.getWorld().getLevel(levelId + 1);
		}
		
		return result;
	}
	
	public Level getNextLevel(int _worldId, int _levelId){
		Level result = null;
		// Same rule as the overload above, looked up by world index instead of through a Level.
		if(_levelId >= __worlds[_worldId].getNbLevels() - 2){
			if(_worldId < __worlds.Count - 1){
				result = getLevel(_worldId + 1, 0);
			}else{
				result = null;
			}
		}else{
			result = __worlds[_worldId].getLevel(_levelId + 1);
		}
		
		return result;
	}
	
	public void unlockNextLevel(Level _level){
		Level nextLevel = getNextLevel(_level);
		if(nextLevel != null){
			unlockLevel(nextLevel.getWorld().getId(), nextLevel.getId());
		}
	}
	
	public void unlockNextLevel(int _worldId, int _levelId){	
		Level nextLevel = getNextLevel(_worldId, _levelId);
		
		if(nextLevel != null){
			unlockLevel(nextLevel.getWorld().getId(), nextLevel.getId());
		}
	}

	public List<World> getWorlds(){
		return __worlds;
	}
}
