// Stands for the Milenor SDK's actor messaging classes: MilenorActorProxy (the client's handle on an actor; its
// GCHandle is what the native side carries back in the mailbox and request callbacks) and MilenorActorRequest
// (the base of the ask, tell and fetch requests in src/MailBox). An actor's messages are MailboxMessages.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class MilenorActorProxy
{
	public enum Permission
	{
		NoPermission,
		ReadPermission,
		WritePermission,
		ReadWritePermission
	}

	public enum Error
	{
		NoError,
		MalformedRequestError,
		NotPermittedError,
		ServiceNotAvailableError,
		NetworkError
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Descriptor
	{
		public IntPtr MilenorActorProxyHandle;
	}

	private static List<MilenorActorProxy> s_actors = new List<MilenorActorProxy>();
	private Descriptor m_description;

	public MilenorActorMailbox Mailbox { get; set; }
	public List<MailboxMessage> Messages { get; set; }

	public Descriptor ActorDescription
	{
		get
		{
			if (m_description.MilenorActorProxyHandle == IntPtr.Zero)
			{
				m_description.MilenorActorProxyHandle = GCHandle.ToIntPtr(GCHandle.Alloc(this));
				s_actors.Add(this);
			}
			return m_description;
		}
	}

	public static void Cleanup()
	{
		foreach (MilenorActorProxy actor in s_actors)
		{
			GCHandle.FromIntPtr(actor.m_description.MilenorActorProxyHandle).Free();
			actor.m_description.MilenorActorProxyHandle = IntPtr.Zero;
		}
		s_actors.Clear();
	}
}

public abstract class MilenorActorRequest
{
	public enum RequestType
	{
		MessageAskRequest,
		MessageTellRequest,
		MessageFetchRequest
	}

	protected delegate void UnmanagedRequestHandler(IntPtr milenorActorProxyHandle, IntPtr requestHandle, string json);
	protected delegate void UnmanagedRequestErrorHandler(IntPtr milenorActorProxyHandle, IntPtr requestHandle, Int32 theError);

	public delegate void FinishedHandler(MilenorActorRequest sender);
	public event FinishedHandler Finished;

	protected MilenorActorProxy m_actor;
	protected IntPtr m_thisInstanceHandle;
	protected MilenorActorProxy.Error m_error;

	protected MilenorActorRequest(MilenorActorProxy actor, RequestType type)
	{
		m_actor = actor;
	}

	public MilenorActorProxy Actor { get { return m_actor; } }
	public MilenorActorProxy.Error Error { get { return m_error; } }

	public void Start()
	{
		m_error = MilenorActorProxy.Error.NoError;
		m_thisInstanceHandle = GCHandle.ToIntPtr(GCHandle.Alloc(this));
		_StartRequest();
	}

	protected abstract void _StartRequest();

	protected void OnRequestFinished()
	{
		GCHandle.FromIntPtr(m_thisInstanceHandle).Free();
		m_thisInstanceHandle = IntPtr.Zero;
		if (Finished != null)
		{
			Finished(this);
		}
	}

	protected void OnRequestFinishedWithError()
	{
		OnRequestFinished();
	}
}
