// Stand-ins for the ad, ranking, share and analytics SDKs: they show nothing and reach no network,
// only log what the game asks of them; the ranking keeps the best score per ranking id.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NendUnityPlugin.AD
{
	public class NendAdInterstitial
	{
		public static readonly NendAdInterstitial Instance = new NendAdInterstitial ();

		public void Load (string apiKey, string spotId) => Debug.Log ("ad: interstitial loaded");

		public void Show () => Debug.Log ("ad: interstitial shown");
	}
}

namespace Kayac.Lobi.SDK
{
	public static class LobiCoreBridge
	{
		public static bool IsReady () => true;
	}

	public static class LobiRankingAPIBridge
	{
		internal static readonly Dictionary<string, long> best = new Dictionary<string, long> ();

		public static void SendRanking (string gameObjectName, string callbackMethodName, string rankingId, long score)
		{
			Debug.Log ("ranking: sent " + rankingId + " " + score);
			if (!best.TryGetValue (rankingId, out var b) || score > b)
				best [rankingId] = score;
		}
	}

	public static class LobiRankingBridge
	{
		public static void PresentRanking ()
		{
			foreach (var r in LobiRankingAPIBridge.best)
				Console.WriteLine ("ranking: " + r.Key + " best " + r.Value);
		}
	}
}

public class AdfurikunUtility : MonoBehaviour
{
	public void showBannerAd (int index) => Debug.Log ("ad: banner shown");

	public void hideBannerAd (int index) => Debug.Log ("ad: banner hidden");
}

public static class SocialConnector
{
	public enum ServiceType
	{
		Twitter
	}

	public static void PostMessage (ServiceType service, string message, string url, string imagePath)
	{
		Console.WriteLine ("share: " + service + " \"" + message.Replace ("\n", "\\n") + "\" " + url + " image " + imagePath);
	}
}

public static class GoogleAnalytics
{
	public static class Client
	{
		public static void SendEventHit (string category, string action, string label, long value)
		{
			Debug.Log ("analytics: " + category + " / " + action + " / " + label + " / " + value);
		}
	}
}
