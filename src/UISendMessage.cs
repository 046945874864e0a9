/*
 * Sends function with param as a message to target when the input event named by trigger arrives.
 * An empty trigger counts as click.
 */
using UnityEngine;

public class UISendMessage : MonoBehaviour
{
    public GameObject target;
    public string function;
    public string param;
    public string trigger = string.Empty;

    void OnClick()
    {
        if (trigger.Equals("OnClick") || trigger.Equals(string.Empty))
        {
            ping();
        }
    }

    void OnPress(bool _value)
    {
        // OnPressFalse fires on both press and release, OnRelease only on release, and OnPressTrue
        // only on press.
        if (trigger.Equals("OnPressFalse") || (trigger.Equals("OnRelease") && !_value) || (trigger.Equals("OnPressTrue") && _value))
        {
            ping();
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (trigger.Equals("OnDrag"))
        {
            ping();
        }
    }

    void ping()
    {
        // A target without a matching method is ignored.
        target.SendMessage(function, param, SendMessageOptions.DontRequireReceiver);
    }

}
