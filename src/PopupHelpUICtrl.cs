/*
 * Closes the popup by sending "close" to its FSM, on demand or when Escape is pressed.
 */
using UnityEngine;

public class PopupHelpUICtrl : UIController
{
    public void close() {
        getFSM().SendEvent("close");
    }

    public override void onEscape() {
        close();
    }
}
