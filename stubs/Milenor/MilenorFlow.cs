// Stands for the Milenor SDK's flow service: a real-time session of accounts that send each other data. No other
// client is here, so the guest is the only one connected: data sent reaches it only when it is a recipient.
// The answers and events fire from Update of the component that MilenorManager adds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MilenorFlow : MonoBehaviour
{
	public enum ConnectionState
	{
		Disconnected,
		Connecting,
		Connected
	}

	public struct Participant
	{
		public string accountId;
		public ConnectionState connectionState;
	}

	public struct Response
	{
		public enum ResultType
		{
			SUCCESS,
			ERROR_INVALID_FLOW,
			ERROR_NOT_CONNECTED
		}

		public ResultType result;
		public string message;
	}

	public delegate void DataReceivedHandler(byte[] data);
	public delegate void ConnectionStateChangedHandler(ConnectionState state);
	public delegate void ParticipantStateChangedHandler(Participant participant);
	public delegate void JoinCallback(Response response);
	public delegate void CreateCallback(Response response, string flowId);

	private static DataReceivedHandler s_onDataReceived;
	private static ConnectionStateChangedHandler s_onConnectionStateChanged;
	private static ParticipantStateChangedHandler s_onParticipantStateChanged;
	private static Dictionary<string, string[]> s_flows = new Dictionary<string, string[]>();
	private static string s_flowId = string.Empty;
	private static ConnectionState s_state = ConnectionState.Disconnected;
	private static string[] s_recipients = new string[0];
	private static List<Action> s_pending = new List<Action>();

	public static void SetDataReceivedHandler(DataReceivedHandler handler) { s_onDataReceived = handler; }
	public static void SetConnectionStateChangedHandler(ConnectionStateChangedHandler handler) { s_onConnectionStateChanged = handler; }
	public static void SetParticipantStateChangedHandler(ParticipantStateChangedHandler handler) { s_onParticipantStateChanged = handler; }

	public static string GetFlowId() { return s_flowId; }
	public static ConnectionState GetConnectionState() { return s_state; }
	public static void SetRecipients(string[] recipients) { s_recipients = recipients; }
	public static void ClearRecipients() { s_recipients = new string[0]; }

	private static string Me { get { return MilenorIdentity.getSharedAccountId(); } }

	public static void Create(string[] participants, uint limitInSeconds, CreateCallback callback)
	{
		string flowId = "flow-" + (s_flows.Count + 1);
		List<string> accounts = new List<string>(participants);
		if (!accounts.Contains(Me)) accounts.Insert(0, Me);
		s_flows[flowId] = accounts.ToArray();
		s_pending.Add(delegate { callback(Result(Response.ResultType.SUCCESS, "Flow created"), flowId); });
	}

	public static void Join(string flowId, JoinCallback callback)
	{
		if (flowId == null || !s_flows.ContainsKey(flowId))
		{
			s_pending.Add(delegate { callback(Result(Response.ResultType.ERROR_INVALID_FLOW, "No such flow")); });
			return;
		}
		s_flowId = flowId;
		SetState(ConnectionState.Connecting);
		s_pending.Add(delegate
		{
			SetState(ConnectionState.Connected);
			if (s_onParticipantStateChanged != null) s_onParticipantStateChanged(Find(Me));
			callback(Result(Response.ResultType.SUCCESS, "Joined flow " + flowId));
		});
	}

	public static Participant[] GetParticipants()
	{
		string[] accounts;
		if (!s_flows.TryGetValue(s_flowId, out accounts)) return new Participant[0];
		return Array.ConvertAll(accounts, Find);
	}

	public static void Send(byte[] data)
	{
		if (s_state == ConnectionState.Connected && Array.IndexOf(s_recipients, Me) >= 0 && s_onDataReceived != null)
		{
			s_pending.Add(delegate { s_onDataReceived(data); });
		}
	}

	public static void Disconnect()
	{
		SetState(ConnectionState.Disconnected);
		s_flowId = string.Empty;
	}

	private static Participant Find(string accountId)
	{
		Participant participant = new Participant();
		participant.accountId = accountId;
		participant.connectionState = accountId == Me ? s_state : ConnectionState.Disconnected;
		return participant;
	}

	private static Response Result(Response.ResultType result, string message)
	{
		Response response = new Response();
		response.result = result;
		response.message = message;
		return response;
	}

	private static void SetState(ConnectionState state)
	{
		s_state = state;
		if (s_onConnectionStateChanged != null) s_onConnectionStateChanged(state);
	}

	void Update()
	{
		List<Action> pending = s_pending;
		s_pending = new List<Action>();
		foreach (Action action in pending)
		{
			action();
		}
	}
}
