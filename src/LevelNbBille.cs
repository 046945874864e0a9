/*
 * Level whose goal is a count of bubbles on screen: isCompleted holds once the count passed in
 * reaches the target. isFinished stays false and finishOnBilleDestroyed returns false, so these
 * checks never end the level by themselves.
 */
using UnityEngine;
using System.Xml;

public class LevelNbBille : Level {
    protected int __nbBilles;
    
    public LevelNbBille(int _id, string _sceneName, int _nbBilles, XmlNode _levelNode, World _world = null) : base(_id, _sceneName, _levelNode, _world){
        __nbBilles = _nbBilles;
    }
	
	public override void setCurrent(){
	}
    
    public override bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
    	// With a target of 20, twenty or more bubbles on screen complete the level.
    	return _nbBillesOnScreen >= __nbBilles;
    }
    
    public override bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public override bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }
    
	//Return -1 if lost
	public override int getNbStars(int _nextBubbleIndex, int _score){
		// Bubble-index thresholds, as in LevelBille.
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
	
	public int getNbBilles(){
		return __nbBilles;
	}
	
	public override bool finishOnBilleDestroyed(){
		return false;
	}
}
