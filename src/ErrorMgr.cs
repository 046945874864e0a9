using UnityEngine;

public class ErrorMgr : MonoBehaviour {
    public UILabel message;
    public GameObject popupError;
    public GameObject loading;
    
    protected static ErrorMgr instance;

    // Use this for initialization
    void Start() {
        name = "Error_mgr";
    }

    public static void Show(string _message) {
        if (instance == null) {
            // The lookup depends on Start having renamed the object, so Show called before any
            // Start, or with no manager in the scene, finds nothing and only logs the error.
            GameObject mgr = GameObject.Find("Error_mgr");
            if (mgr != null) {
                instance = mgr.GetComponent<ErrorMgr>();
            }
        }

        if (instance != null) {
            // The message is used as a localization key, not shown verbatim.
            instance.message.text = Localization.instance.Get(_message);
            instance.loading.SendMessage("OnActivate", false, SendMessageOptions.DontRequireReceiver);

            PlayMakerFSM.BroadcastEvent("error");
        }

        Debug.Log("ERROR : " + _message);
    }
}
