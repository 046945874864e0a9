// Stand-in for the game's Android Java layer (sign-in, ads, notifications): it takes each AndroidJavaClass
// call, prints it, and answers the way the Java plug-in does, through a message to a game object on the
// next frame.
using System.Collections.Generic;
using UnityEngine;

public class JavaSide : MonoBehaviour
{
	static readonly Queue<(string target, string method, string arg)> answers = new Queue<(string, string, string)>();

	void Awake()
	{
		answers.Clear();
		AndroidJavaClass.javaSide = Call;
	}

	static void Call(string _class, string _method, object[] _args)
	{
		Debug.Log("[java] " + _method + "(" + string.Join(", ", _args) + ")");
		switch (_method)
		{
		case "CheckConnection":
		case "Connect":
			// No account on this device: the sign-in service refuses.
			answers.Enqueue(("ScoreloopManager", "refusConnectionBack", "no account"));
			break;
		case "open":
			Debug.Log("[ad] interstitial opened");
			break;
		}
	}

	void Update()
	{
		while (answers.Count > 0)
		{
			(string target, string method, string arg) = answers.Dequeue();
			GameObject go = GameObject.Find(target);
			if (go != null)
				go.SendMessage(method, arg);
		}
	}
}
