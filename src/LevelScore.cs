/*
 * Level won by reaching a target score given in objectifParam. It never reports itself lost or
 * finished. Stars come from the bubble index compared against star_3 and star_2.
 */
using UnityEngine;
using System.Xml;

public class LevelScore : Level {
    protected int __scoreObjectif;
    
    public LevelScore(int _id, string _sceneName, int _scoreObjectif, XmlNode _levelNode, World _world = null) : base(_id, _sceneName, _levelNode, _world){
        __scoreObjectif = _scoreObjectif;
    }
	
	public override void setCurrent(){
	}
    
    public override bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
    	// With a target of 5000, a score of exactly 5000 completes the level.
    	return _score >= __scoreObjectif;
    }
    
    public override bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public override bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }
    
    public int getScoreObjectif(){
    	return __scoreObjectif;
    }
    
	//Return -1 if lost
	public override int getNbStars(int _nextBubbleIndex, int _score){
		// Fewer bubbles used earn more stars, and an index past the bubble count gives -1.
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
