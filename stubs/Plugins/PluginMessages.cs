// Stand-in of the device side shared by the native plug-ins (Prime31's Java plug-ins, the Facebook SDK):
// what the device answers arrives on a later frame, as UnitySendMessage delivers it on Android, through one
// object kept across scenes. No Unity API: plumbing of the stand-ins under stubs/Plugins.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class PluginMessages
{
	const string ObjectName = "PluginMessages";
	static PluginMessagePump pump;
	internal static Queue<Action> pending = new Queue<Action>();

	// the answer runs in the next frame's Update
	public static void Send(Action answer)
	{
		if (pump == null || GameObject.Find(ObjectName) == null)
		{
			GameObject go = new GameObject(ObjectName);
			UnityEngine.Object.DontDestroyOnLoad(go);
			pump = go.AddComponent<PluginMessagePump>();
		}
		pending.Enqueue(answer);
	}
}

internal class PluginMessagePump : MonoBehaviour
{
	void Update()
	{
		for (int n = PluginMessages.pending.Count; n > 0 && PluginMessages.pending.Count > 0; n--)
			PluginMessages.pending.Dequeue()();
	}
}
