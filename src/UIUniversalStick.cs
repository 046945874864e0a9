using UnityEngine;

/// USAGE : 
/// Ajouter à un élément le script "UIUniversalStick" 
/// saisir widgetSon nom puis le côté / coin où ajouter ce menu. 
/// 
/// Possibilité d'ajuster le positionement du menu avec : 
/// Anchor Offset = Fixe
/// Padding = Relatif à l'anchor point
/// 
/// Ce script permet de fixer un élément (ou suivre un élément) n'importe où dans la hiérarchie des objets. 
/// A activer pour tout élément qui n'est pas toujours enfant de "_UI" ou d'un panel de "_UI"
/// 
/// En cas d'utilisation avec un élément qui n'appartient pas à "_UI", bien vérifier que les positions en local et global soient identiques pour _UI et _TreeMenus
/// En fait il faut que _UI et _TreeMenus soient bien placés à la position (0, 0, 0) pour être certains que le calcul en local fonctionne.


[ExecuteInEditMode]
public class UIUniversalStick : MonoBehaviour
{
	public UIAnchor.Side side = UIAnchor.Side.BottomLeft;
	public bool repositionNow = false;
	public bool autoUpdate = false;
 	public Transform target; // widget to stick on
 	public Vector2 padding;

	void Update ()
	{
		if (repositionNow || autoUpdate)
		{
			reposition();
			repositionNow = false;
		}	
	}
	
	/// <summary>
	/// Places this widget beside target using both widgets' bounds, scaled by their own local
	/// scales; only x is changed.
	/// </summary>
	public void reposition(){
		if(target != null){
			Bounds localTarget   = NGUIMath.CalculateRelativeWidgetBounds(target);
			Bounds localMe = NGUIMath.CalculateRelativeWidgetBounds(transform);
			
			Vector3 scale = target.localScale;
			// Bounds come back unscaled, so target's scale is applied to min and max before use.
			localTarget.min = Vector3.Scale(localTarget.min, scale);
			localTarget.max = Vector3.Scale(localTarget.max, scale);
			
			localMe.size   = Vector3.Scale(localMe.size, transform.localScale);
			
			Vector3 pos = transform.localPosition;
			pos.x = target.localPosition.x;
			// This lands on target's right edge plus padding.x.
			pos.x += localTarget.max.x + padding.x;
	
			// Calculate the offset -- i.e. where the edge of the window is
			switch (side)
			{
				case UIAnchor.Side.BottomLeft: case UIAnchor.Side.Left: case UIAnchor.Side.TopLeft:
					// Left sides subtract target width and own width, putting this widget just
					// left of target's left edge.
					pos.x -= localTarget.max.x - localTarget.min.x;
					pos.x -= localMe.size.x;
					break;
					
				case UIAnchor.Side.Top: case UIAnchor.Side.Bottom: case UIAnchor.Side.Center: break;
						
				// Right sides keep the right-edge position; top, bottom and center do the same,
				// and y is never changed.
				case UIAnchor.Side.TopRight: case UIAnchor.Side.Right: case UIAnchor.Side.BottomRight:
					// noop
		    	break;
			}
			
			transform.localPosition = pos;
		}
	}
}
