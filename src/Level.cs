/*
 * Base type for a level. It holds the level's id, scene name, owning World, bubble types and star
 * thresholds, all read from an XML level element. Subclasses override setCurrent, isCompleted,
 * isLost, isFinished and getNbStars to give each objective its own rules, while the base versions
 * return false or -1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Level {
	public const string TYPE_BILLE_SURVIE = "bille_survie";
	public const string TYPE_BILLE = "bille";
	public const string TYPE_BILLES = "billes";
	public const string TYPE_SURVIE = "survie";
	public const string TYPE_SCORE = "score";
	public const string TYPE_NB_BILLES = "nb_billes";
	
    //Generiques
    protected int __id;
    protected string __sceneName;
    protected List<TypeBille> __bubbles;
    protected World __world;
	/// <summary>
	/// Threshold for two stars, which stays -1 when the star_2 attribute is missing. Subclasses
	/// compare either a bubble index or a score against it.
	/// </summary>
	protected int __stars2 = -1;
	protected int __stars3 = -1;

    public Level(int _id, string _sceneName, XmlNode _levelNode, World _world = null){
    	__id = _id;
        __sceneName = _sceneName;
        __world = _world;

		__bubbles = new List<TypeBille>();

		//Init stars conditions
		XmlNode stars2Node = _levelNode.Attributes.GetNamedItem("star_2");
		if(stars2Node != null){
			__stars2 = int.Parse(stars2Node.InnerText);
		}
		XmlNode stars3Node = _levelNode.Attributes.GetNamedItem("star_3");
		if(stars3Node != null){
			__stars3 = int.Parse(stars3Node.InnerText);
		}

		//Params des bulles
		XmlNodeList bubbleRoots = _levelNode.SelectNodes("bubble");
		foreach (XmlNode bubbleNode in bubbleRoots){
			int bubbleId = int.Parse(bubbleNode.Attributes.GetNamedItem("id").InnerText);
			TypeBille typeBille = TypeBillesInfos.GetTypeFromString( bubbleNode.Attributes.GetNamedItem("type").InnerText );
			// Inserting at the bubble id keeps list order equal to id order, as long as ids never
			// exceed the current count.
			__bubbles.Insert(bubbleId, typeBille);
		}
    }
    
    public int getNbBubbles(){
    	return __bubbles.Count;
    }
    
	/// <summary>
	/// The index is the bubble's position, which equals its id under the insert rule.
	/// </summary>
	public TypeBille getBubbleType(int _bubbleIndex){	
		return __bubbles[_bubbleIndex];
	}

	public virtual void setCurrent(){
		
	}

	public virtual bool isCompleted(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }
    
    public virtual bool isLost(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public virtual bool isFinished(int _score, int _nbCoups, int _nbBillesOnScreen){
        return false;
    }

    public string getSceneName(){
    	return __sceneName;
    }
    
	public string ToString(){
		string result = __id.ToString() + " : " + __sceneName + "\n";
		for(int i = 0; i < __bubbles.Count; i++){
			result += "BUBBLE : " + i + " " + __bubbles[i].ToString() + "\n";
		}
		
		return result;
	}
	
	//Return -1 if lost
	public virtual int getNbStars(int _nextBubbleIndex, int _score){
		return -1;
	}

	public int getId(){
		return __id;
	}

	public World getWorld(){
		return __world;
	}
	
	/// <summary>
	/// True when destroying the target bubble should end the level; the count-based and survival
	/// levels return false.
	/// </summary>
	public virtual bool finishOnBilleDestroyed(){
		return true;
	}
}
