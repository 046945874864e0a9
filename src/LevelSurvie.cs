/*
 * Level won by surviving a set number of shots. Unlike the other levels, stars come from the
 * score, and this method never returns -1.
 */
using UnityEngine;
using System.Xml;

public class LevelSurvie : Level {
    protected int __nbCoupsSurvie;
    
    public LevelSurvie(int _id, string _sceneName, int _nbCoupsSurvie, XmlNode _levelNode, World _world = null) : base(_id, _sceneName, _levelNode, _world){
        __nbCoupsSurvie = _nbCoupsSurvie;
    }
	
	public override void setCurrent(){
	}
    
    public override bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
    	// With 15 shots required, the 15th shot completes the level.
    	return _nbCoups >= __nbCoupsSurvie;
    }
    
    public override bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public override bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }
    
	public override int getNbStars(int _nextBubbleIndex, int _score){
		// A higher score earns more stars. With star_2=1000 and star_3=2000, a score of 1500 gives
		// 2. A missing attribute leaves -1, so any score of 0 or more meets that threshold.
		if(_score >= __stars3){
			return 3;
		}else if(_score >= __stars2){
			return 2;
		}else{
			return 1;
		}
	}
	
	public int getNbCoupSurvie(){
		return __nbCoupsSurvie;
	}
	
	public override bool finishOnBilleDestroyed(){
		return false;
	}
}
