/*
 * Level won by destroying several named bubbles. The names come from one semicolon-separated
 * string, and setCurrent looks up each of them in the scene. isCompleted holds once every bubble
 * that was found is tagged destroyed. There is no losing condition.
 */
using UnityEngine;
using System.Xml;

public class LevelBilles : Level {
    protected string[] __nameBilles;
    protected GameObject[] __bubblesToDestroy;
    
    public LevelBilles(int _id, string _sceneName, string _namesBilles, XmlNode _levelNode, World _world = null) : base(_id, _sceneName, _levelNode, _world){
        // "a;b;c" gives three names.
        __nameBilles = _namesBilles.Split( new char[]{';'} );
    }
	
	public override void setCurrent(){
		// Rebuilt on each call, so calling setCurrent again picks up the objects of a newly loaded
		// scene.
		__bubblesToDestroy = new GameObject[ __nameBilles.Length ];
		for(int i = 0; i < __nameBilles.Length; i++){
			__bubblesToDestroy[ i ] = GameObject.Find( __nameBilles[ i ] );
		}		
	}
    
    public override bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
        bool allBubblesDestroy = true;
        
        // setCurrent must run first, because before it the array is null. Names that were not
        // found stay null and are skipped, so they never block completion.
        foreach(GameObject bubble in __bubblesToDestroy){
            if(bubble != null){
                if(!bubble.tag.Equals("destroyed")){
                    allBubblesDestroy = false;
                }
            }
        }
        
        return allBubblesDestroy;
    }
    
    public override bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public override bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        return isCompleted(_score, _nbCoups, _nbBillesOnScreen);
    }
    
	//Return -1 if lost
	public override int getNbStars(int _nextBubbleIndex, int _score){		
		// Same bubble-index thresholds as LevelBille.
		if(_nextBubbleIndex <= __stars3){
			return 3;
		}else if(_nextBubbleIndex <= __stars2){
			return 2;
		}else if(_nextBubbleIndex <= __bubbles.Count){
			return 1;
		}else{
			return -1;
		}
	}
}
