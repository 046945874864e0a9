/*
 * Level won by destroying one named bubble. setCurrent finds that bubble in the scene by name, and
 * the level counts as completed once it is gone or tagged destroyed. There is no losing condition,
 * and stars depend on how many bubbles were used.
 */
using UnityEngine;
using System.Xml;

public class LevelBille : Level {
    protected string __nameBille;
    protected GameObject __bubbleToDestroy;
    
    public LevelBille(int _id, string _sceneName, string _nameBille, XmlNode _levelNode, World _world = null) : base(_id, _sceneName, _levelNode, _world){
        __nameBille = _nameBille;
    }
    
	public override void setCurrent(){
		// Must run once the scene is loaded. If no object has that name, the field stays null and
		// isCompleted is true at once.
		__bubbleToDestroy = GameObject.Find( __nameBille );
	}

    public override bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
		return __bubbleToDestroy == null || __bubbleToDestroy.tag.Equals("destroyed");
    }
    
    public override bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public override bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        return isCompleted(_score, _nbCoups, _nbBillesOnScreen);
    }

	//Return -1 if lost
	public override int getNbStars(int _nextBubbleIndex, int _score){
		// Fewer bubbles earn more stars. With star_3=4, star_2=6 and 10 bubbles, index 3 gives 3,
		// index 5 gives 2, index 10 gives 1 and index 11 gives -1.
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
