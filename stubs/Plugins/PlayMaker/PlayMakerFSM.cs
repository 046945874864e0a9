// Replacement for PlayMaker: the FSM component. The graphs live in scenes that are not written, so it only
// keeps the active state's name (set by the player) and records and prints the events it gets.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    string mState = "";
    // Stand-in only: the player sets the state that the graph would have reached.
    public string ActiveStateName { get { return mState; } set { mState = value ?? ""; } }

    // Stand-in only: every event this FSM was sent, oldest first.
    public readonly List<string> receivedEvents = new List<string>();

    public void SendEvent(string eventName)
    {
        receivedEvents.Add(eventName);
        Debug.Log("[FSM " + gameObject.name + "] " + eventName);
    }

    // The event goes to every live FSM.
    public static void BroadcastEvent(string fsmEventName)
    {
        foreach (PlayMakerFSM fsm in FindObjectsOfType<PlayMakerFSM>()) fsm.SendEvent(fsmEventName);
    }
}
