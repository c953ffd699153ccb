// Stands for the Milenor SDK's ad service, plain: an added placement loads (ready one frame later); a shown
// full-screen ad plays through and is depleted, then loads again; a reward video (a placement named *Reward*)
// completes and is confirmed with a voucher; a layouted or rendered ad stays shown until hidden. The events fire
// from Update of the component that MilenorManager adds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MilenorAds : MonoBehaviour
{
	public enum AdState
	{
		Loading,
		Ready,
		Shown,
		Hidden,
		Depleted
	}

	public enum RewardResult
	{
		Completed,
		Confirmed,
		Failed
	}

	public interface IRenderable
	{
		bool OnRenderableReady(string placement, Texture2D texture);
		bool OnRenderableReadyData(string placement, string contentType, byte[] data);
		void OnRenderableShow(string placement);
		void OnRenderableHide(string placement);
	}

	public delegate void StateChangedHandler(string placement, AdState state);
	public delegate void RewardChangedHandler(string placement, RewardResult result, string voucherId);
	public delegate void SizeChangedHandler(string placement, int width, int height);
	public delegate bool ActionInvokedHandler(string placement, string action);

	public static event StateChangedHandler StateChanged;
	public static event RewardChangedHandler RewardChanged;
	public static event SizeChangedHandler SizeChanged;
	public static ActionInvokedHandler ActionInvoked;

	private class Placement
	{
		public AdState state;
		public IRenderable renderable;
		public int width, height;
	}

	private static MilenorAds s_instance;
	private static Dictionary<string, Placement> s_placements = new Dictionary<string, Placement>();
	private static List<Action> s_pending = new List<Action>();
	private static int s_vouchers;

	public static bool IsAvailable { get { return s_instance != null; } }

	public static void StartSession() { }

	public static void AddPlacement(string placement)
	{
		AddPlacement(placement, null, 0, 0);
	}

	public static void AddPlacement(string placement, int x, int y, int width, int height)
	{
		AddPlacement(placement, null, width, height);
	}

	public static void AddPlacement(string placement, IRenderable renderable, int width = 0, int height = 0)
	{
		Placement p = new Placement();
		p.renderable = renderable;
		p.width = width;
		p.height = height;
		s_placements[placement] = p;
		Load(placement, p);
	}

	public static bool IsReady(string placement)
	{
		Placement p;
		return s_placements.TryGetValue(placement, out p) && p.state == AdState.Ready;
	}

	public static bool ShowAd(string placement)
	{
		Placement p;
		if (!s_placements.TryGetValue(placement, out p) || p.state != AdState.Ready)
		{
			return false;
		}
		p.state = AdState.Shown;
		Later(delegate
		{
			Change(placement, p, AdState.Shown);
			if (p.renderable != null || p.width > 0)
			{
				if (p.renderable != null) p.renderable.OnRenderableShow(placement);
				return;
			}
			if (placement.Contains("Reward") && RewardChanged != null)
			{
				string voucherId = "voucher-" + (++s_vouchers);
				RewardChanged(placement, RewardResult.Completed, voucherId);
				RewardChanged(placement, RewardResult.Confirmed, voucherId);
			}
			Change(placement, p, AdState.Depleted);
			if (p.state == AdState.Depleted) Load(placement, p);
		});
		return true;
	}

	public static void HideAd(string placement)
	{
		Placement p;
		if (!s_placements.TryGetValue(placement, out p) || p.state != AdState.Shown)
		{
			return;
		}
		p.state = AdState.Ready;
		Later(delegate
		{
			if (p.renderable != null) p.renderable.OnRenderableHide(placement);
			Change(placement, p, AdState.Hidden);
			Change(placement, p, AdState.Ready);
		});
	}

	public static void Refresh(string placement)
	{
		Placement p;
		if (!s_placements.TryGetValue(placement, out p))
		{
			AddPlacement(placement);
		}
		else if (p.state == AdState.Depleted || p.state == AdState.Hidden)
		{
			Load(placement, p);
		}
	}

	public static void HandleClick(string placement)
	{
		if (ActionInvoked != null)
		{
			ActionInvoked(placement, "click");
		}
	}

	public static void RemoveRenderer(string placement)
	{
		Placement p;
		if (s_placements.TryGetValue(placement, out p))
		{
			p.renderable = null;
		}
	}

	private static void Load(string placement, Placement p)
	{
		p.state = AdState.Loading;
		Later(delegate
		{
			Change(placement, p, AdState.Loading);
			if (p.renderable != null)
			{
				Texture2D texture = new Texture2D(256, 256);
				texture.name = placement;
				p.renderable.OnRenderableReady(placement, texture);
			}
			if (p.width > 0 && SizeChanged != null) SizeChanged(placement, p.width, p.height);
			Change(placement, p, AdState.Ready);
		});
	}

	private static void Change(string placement, Placement p, AdState state)
	{
		p.state = state;
		if (StateChanged != null)
		{
			StateChanged(placement, state);
		}
	}

	private static void Later(Action action)
	{
		s_pending.Add(action);
	}

	void Awake()
	{
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this) s_instance = null;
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
