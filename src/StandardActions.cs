/*
 * Gives this object disable and destroy handlers for message calls: one deactivates it through
 * NGUI, the other destroys it.
 */
using UnityEngine;

public class StandardActions : MonoBehaviour
{

    #region UIController communications

    public void disable()
    {
        NGUITools.SetActive(this.gameObject, false);
    }

    public void destroy()
    {
        Destroy(this.gameObject);
    }

    #endregion

}
