/*
 * Activates the requested layer and deactivates every other layer in the list.
 */
using UnityEngine;

public class UIStack : MonoBehaviour
{
    
    public UILayerStack[] layers;
    
    public void showLayer(UILayerStack _layer)
    {
        foreach(UILayerStack layer in layers)
        {
            bool active = layer == _layer;
            // The requested layer is often already active, because its own OnEnable made this
            // call, so it is only activated when inactive.
            if (!active || (active && !layer.gameObject.activeSelf))
                NGUITools.SetActive(layer.gameObject, active);
        }
    }
    
}
