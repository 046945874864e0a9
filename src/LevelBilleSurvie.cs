/*
 * Level that combines a named target bubble with a shot limit. It is completed when the target is
 * gone or tagged destroyed, lost when the shot count reaches the limit, and finished on either.
 * setCurrent must find the target after the scene loads.
 */
using UnityEngine;
using System.Xml;

public class LevelBilleSurvie : Level {
    protected string __nameBille;
    protected GameObject __bubbleToDestroy;
    protected int __nbCoupsSurvie;
    
    public LevelBilleSurvie(int _id, string _sceneName, string _nameBille, int _nbCoupsSurvie, XmlNode _levelNode, World _world = null) : base(_id, _sceneName, _levelNode, _world){
        __nameBille = _nameBille;
        __nbCoupsSurvie = _nbCoupsSurvie;
    }
    
	public override void setCurrent(){		
		__bubbleToDestroy = GameObject.Find( __nameBille );
	}

    public override bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
		return __bubbleToDestroy == null || __bubbleToDestroy.tag.Equals("destroyed");
    }
    
    public override bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        // With a limit of 10, the 10th shot loses.
        return _nbCoups >= __nbCoupsSurvie;
    }

    public override bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        // Both can be true on the same shot, and isFinished does not say which, so callers test
        // isCompleted or isLost to find out.
        return isLost(_score, _nbCoups, _nbBillesOnScreen) || isCompleted(_score, _nbCoups, _nbBillesOnScreen);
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
