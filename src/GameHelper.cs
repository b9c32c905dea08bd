/*
 * Unity component that sets up the HTTP client with JSON and form content types and starts the
 * thread pool helper in Awake, pumps that pool each frame, and releases it on destroy.
 */
using UnityEngine;
using Galletro.Client.Core.Thread;
using Galletro.Client.Core.Net;

public class GameHelper : MonoBehaviour {

	void Awake()
	{
		HttpClient.InitilizeWithHeader(new WWWClient(),"application/json", "application/x-www-form-urlencoded;charset=utf-8");

		ThreadPoolHelper.GetInstance().Initialize(2);

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		ThreadPoolHelper.GetInstance().Process();
	}

    void OnDestroy()
    {
        ThreadPoolHelper.GetInstance().Release(false);
    }
}
