// Stand-in for the Fyber ads plugin (FyberPlugin): a request answers AdAvailable on a later frame; Ad.Start()
// raises AdStarted, then AdFinished with the message CLOSE_FINISHED.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat { INTERSTITIAL, REWARDED_VIDEO }

	public enum AdStatus { OK, Error }

	public class Fyber
	{
		public class Settings { }

		public static Fyber With(string appId) { return new Fyber(); }

		public Fyber WithSecurityToken(string token) { return this; }

		public Settings Start() { return new Settings(); }
	}

	public static class FyberCallback
	{
		public static Action<Ad> AdAvailable;
		public static Action<AdFormat> AdNotAvailable;
		public static Action<RequestError> RequestFail;
		public static Action<Ad> AdStarted;
		public static Action<AdResult> AdFinished;
		public static Action<string> NativeError;
	}

	public class Ad
	{
		internal Ad(AdFormat format) { AdFormat = format; }

		public AdFormat AdFormat { get; }

		/// <summary>
		/// Unlike the real plugin, which plays the ad and reports its end later, this raises
		/// AdStarted and then AdFinished with status OK at once, inside the call.
		/// </summary>
		public void Start()
		{
			if (FyberCallback.AdStarted != null)
				FyberCallback.AdStarted(this);
			Engine.happened.Add("ad " + AdFormat);
			if (FyberCallback.AdFinished != null)
				FyberCallback.AdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
		}
	}

	public class AdResult
	{
		internal AdResult(AdFormat format, AdStatus status, string message)
		{
			AdFormat = format;
			Status = status;
			Message = message;
		}

		public AdFormat AdFormat { get; }

		public AdStatus Status { get; }

		public string Message { get; }
	}

	public class RequestError
	{
		public string Description { get; internal set; }
	}

	public class InterstitialRequester
	{
		public static InterstitialRequester Create() { return new InterstitialRequester(); }

		public void Request() { AdRunner.Answer(AdFormat.INTERSTITIAL); }
	}

	public class RewardedVideoRequester
	{
		public static RewardedVideoRequester Create() { return new RewardedVideoRequester(); }

		public RewardedVideoRequester NotifyUserOnCompletion(bool notify) { return this; }

		public void Request() { AdRunner.Answer(AdFormat.REWARDED_VIDEO); }
	}

	/// <summary>Answers requests on the next frame, as the ad network would after a while.</summary>
	internal class AdRunner : MonoBehaviour
	{
		static AdRunner _inst;
		readonly List<AdFormat> _requests = new List<AdFormat>();

		/// <summary>
		/// Every request is answered as available here; AdNotAvailable and RequestFail are never
		/// raised, unlike the real ad network.
		/// </summary>
		internal static void Answer(AdFormat format)
		{
			if (!_inst)
			{
				var go = new GameObject("FyberAds");
				DontDestroyOnLoad(go);
				_inst = go.AddComponent<AdRunner>();
			}
			_inst._requests.Add(format);
		}

		void Update()
		{
			var answered = _requests.ToArray();
			_requests.Clear();
			foreach (var format in answered)
				if (FyberCallback.AdAvailable != null)
					FyberCallback.AdAvailable(new Ad(format));
		}
	}
}
