/*
 * Mirrors this component's enabled state onto a target object, activating it on enable and
 * deactivating it on disable.
 */
using UnityEngine;

public class UIBlinker : MonoBehaviour
{
    public GameObject target;
    
    void OnEnable()
    {
        if (target != null)
            NGUITools.SetActive(target, true);
    }

    void OnDisable()
    {
        if (target != null)
            NGUITools.SetActive(target, false);
    }
}
