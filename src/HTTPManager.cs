using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HTTPManager : MonoBehaviour {
		/// <summary>
		/// Selects which WWW property the coroutines pass to the callback.
		/// </summary>
		public enum HTTPReturnType{TEXT,IMAGE,BUNDLE,SOUND,BYTES};
    public const string URL_SERVER = "http://www.game-server.example/bubbledozer";

    private static HTTPManager __instance;

    /// <summary>
    /// One callback serves every request, and setErrorCallback replaces it, so the last one set
    /// handles all failures.
    /// </summary>
    protected Action __errorCallback;

	// Private constructor prevents instances from being created except from 
    // within this class.
    private HTTPManager(){}

	// Lock synchronization object
    private static object __locker = new object();
    private static string INSTANCE_NAME = "mgr_HTTP";
 
    public static HTTPManager getInstance()
    {
      // The lock keeps two callers from each creating a manager.
      lock (__locker)
      {
        if (__instance == null)
        {
          	__instance = Create();
        }
		
        return __instance;
      }
    }
	
	
	private static HTTPManager Create(){
		GameObject go = GameObject.Find(INSTANCE_NAME);
		if(go != null){
			// Removes a leftover object with the same name, so that only the new one answers
			// GameObject.Find.
			DestroyImmediate( go );
		}
	
		go = new GameObject( INSTANCE_NAME );
		 
		return go.AddComponent<HTTPManager>();
	}

	public void doGet(string _url, HTTPReturnType _returnType, Action<object> _callback){
		Debug.Log("GET :" + _url );
		StartCoroutine(doGetThread(_url,_returnType,_callback));
	}
	
	
	protected IEnumerator doGetThread(string _url, HTTPReturnType _return, Action<object> _callback){
		WWW www = new WWW(_url);       
		yield return www;
		
		// A non-empty error skips the request's own callback entirely; only __errorCallback hears
		// of the failure.
		if(www.error != null && !www.error.Equals(string.Empty)){
			error(www.error);
		}else{
			object data = null;
			switch(_return){
				case HTTPReturnType.BUNDLE:
					data = www.assetBundle;
					break;
				case HTTPReturnType.IMAGE:
					data = www.texture;
					break;
				case HTTPReturnType.SOUND:
					data = www.audioClip;
					break;
				case HTTPReturnType.TEXT:
					data = www.text;
					Debug.Log("RESULT = " + www.text);
					break;
				case HTTPReturnType.BYTES:
					data = www.bytes;
					break;
			}
	
			// A null callback is allowed for requests whose result is not needed.
			if(_callback != null){
				_callback(data);
			}
		}
	}
			
	public void doPost(string _url, Dictionary<string, string> _params, HTTPReturnType _returnType, Action<object> _callback){
		Debug.Log("POST :" + _url );
		StartCoroutine(doPostThread(_url, _params, _returnType, _callback));
	}
	
	protected IEnumerator doPostThread(string _url, Dictionary<string, string> _params, HTTPReturnType _return, Action<object> _callback) { 
		WWWForm form = new WWWForm();
		if(_params != null){
			// Each parameter becomes one form field, so the body is sent as form data.
			IDictionaryEnumerator enumerator = (IDictionaryEnumerator)_params.GetEnumerator();
			while(enumerator.MoveNext()){
				form.AddField((string)enumerator.Key, (string)enumerator.Value);  
			}
		}
		
		WWW www = new WWW(_url, form);      
		yield return www;
		
		if(www.error != null && !www.error.Equals(string.Empty)){
			error(www.error);
		}else{
			object data = null;
			switch(_return){
				case HTTPReturnType.BUNDLE:
					data = www.assetBundle;
					break;
				case HTTPReturnType.IMAGE:
					data = www.texture;
					break;
				case HTTPReturnType.SOUND:
					data = www.audioClip;
					break;
				case HTTPReturnType.TEXT:
					data = www.text;
					Debug.Log("RESULT = " + www.text);
					break;
				case HTTPReturnType.BYTES:
					data = www.bytes;
					break;
			}
	
			if(_callback != null){
				_callback(data);
			}
		}
	}

	public void error(string _erreur){
		Debug.Log(_erreur);
		if(__errorCallback != null){
			__errorCallback();
		}
	}
	
	public void setErrorCallback(Action _callback){
		__errorCallback = _callback;
	}
}
