// Stands for the Milenor SDK's channel service: a full-screen channel (video) view, shown one frame after it is
// opened and closed by the back key. The events fire from Update of the component that MilenorManager adds.
using UnityEngine;

public class MilenorChannel : MonoBehaviour
{
	public delegate void ChannelEventHandler();

	public static event ChannelEventHandler Shown;
	public static event ChannelEventHandler Cancelled;
	public static event ChannelEventHandler Closed;
	public static event ChannelEventHandler LoadingError;

	private static bool s_opening;

	public static bool IsChannelViewOpened { get; private set; }

	public static void OpenChannelView(string channel = null)
	{
		s_opening = !IsChannelViewOpened;
	}

	public static void OpenChannelViewByChannelId(string channelId, string channel = null)
	{
		OpenChannelView(channel);
	}

	public static void PlayVideoById(string channelId, string videoId, string channel = null)
	{
		OpenChannelView(channel);
	}

	void Update()
	{
		if (s_opening)
		{
			s_opening = false;
			IsChannelViewOpened = true;
			if (Shown != null) Shown();
		}
		else if (IsChannelViewOpened && Input.GetKeyDown(KeyCode.Escape))
		{
			IsChannelViewOpened = false;
			if (Closed != null) Closed();
		}
	}
}
