using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tells whether the game's server can be reached: a WWW to the backend (BackendURL) answers, even with an HTTP error status.
/// IsInternetReachable gives the last answer and asks again when it is older than checkInterval seconds.
/// </summary>
public class NetworkChecker : MonoBehaviour
{
	private static NetworkChecker _inst;
	public static NetworkChecker inst
	{
		get
		{
			if (_inst == null)
			{
				GameObject obj = new GameObject("NetworkChecker");
				DontDestroyOnLoad(obj);
				_inst = obj.AddComponent<NetworkChecker>();
			}
			return _inst;
		}
	}

	public float checkInterval = 5f;

	private bool isReachable = true;
	private float lastCheckTime = -1f;
	private bool isChecking;

	private void Awake()
	{
		_inst = this;
	}

	public bool IsInternetReachable()
	{
		if (!isChecking && (lastCheckTime < 0 || Time.realtimeSinceStartup - lastCheckTime > checkInterval))
		{
			StartCoroutine(Check(null, null));
		}
		return isReachable;
	}

	public void CheckConnection(Action<string> successCallback, Action<string> failCallback)
	{
		StartCoroutine(Check(successCallback, failCallback));
	}

	private IEnumerator Check(Action<string> successCallback, Action<string> failCallback)
	{
		isChecking = true;
		WWW www = new WWW(BackendURL.LoginUrl);
		yield return www;

		// an HTTP status means the server answered
		isReachable = string.IsNullOrEmpty(www.error) || www.responseHeaders.ContainsKey("STATUS");
		lastCheckTime = Time.realtimeSinceStartup;
		isChecking = false;
		Debug.Log("NetworkChecker.Check() reachable: " + isReachable);

		if (isReachable)
		{
			if (successCallback != null) successCallback(www.text);
		}
		else
		{
			if (failCallback != null) failCallback(www.error);
		}
	}
}
