/*
 * Base popup: close sends "close" to the FSM and is virtual so subclasses can add steps first;
 * Escape calls it.
 */
using UnityEngine;

public class PopupStandardUICtrl : UIController
{
    public virtual void close() {
        getFSM().SendEvent("close");
    }

    public override void onEscape() {
        close();
    }
}
