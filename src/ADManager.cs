/*
 * Loads and shows interstitial and rewarded-video ads through the Fyber SDK, holding at most one
 * ready ad of each format. Start starts the SDK and schedules the first loads. Each request is
 * answered through the static FyberCallback events that OnEnable subscribes to, and OnAdAvailable
 * stores the ready ad. The Show methods start the stored ad and clear it, OnAdStarted and
 * OnAdFinished mute and then restore game sound around playback, and OnAdFinished runs the
 * caller's callback and schedules the next load of that format.
 */
using FyberPlugin;
using UnityEngine;
using System;

public class ADManager : MonoBehaviour {
	private static ADManager _inst = null;
	public static ADManager inst { get { return _inst ?? (_inst = FindObjectOfType (typeof(ADManager)) as ADManager); } }

	/// <summary>
	/// Both formats share this field, so showing either ad overwrites it. OnAdFinished clears it
	/// after any interstitial or rewarded video finishes.
	/// </summary>
	private Action _callback = null;
	private Ad _interstitialAd = null;
	private Ad _rewardedVideoAd = null;

	private bool _disableADs = false;

	private bool _musicMute = false;
	private bool _sfxMute = false;

	#region appIDs

	string appId = "YOUR_FYBER_APP_ID";
	string securityToken = "YOUR_FYBER_SECURITY_TOKEN";
	#endregion


	public void DisableADs(bool disable)
	{
		// Passing the current setting returns here, so no loads are rescheduled.
		if (_disableADs == disable)
			return;

		_disableADs = disable;

		if (_disableADs)
		{
			// Only interstitials go: rewarded videos are the player's choice and stay.
			CancelInvoke("LoadInterstitialAd");
		}
		else
		{
			// Re-enabling asks for both formats after one second. Each load skips its request if
			// an ad of that format is already held.
			InvokeLoadRewardedVideoAd(1f);
			InvokeLoadInterstitialAd(1f);
		}
	}

	private void Start() {
		Debug.Log ("AdManager.Start");
		Fyber.With(appId)
			.WithSecurityToken(securityToken)
			.Start();

		InvokeLoadRewardedVideoAd(5f);
		InvokeLoadInterstitialAd(5f);
	}

	private void InvokeLoadRewardedVideoAd(float delay)
	{
		// Cancelling first keeps one pending call per method, so the latest delay wins: a pending
		// twenty-second retry followed by a one-second request runs once, after one second.
		CancelInvoke("LoadRewardedVideoAd");
		Invoke("LoadRewardedVideoAd", delay);
	}

	private void InvokeLoadInterstitialAd(float delay)
	{
		CancelInvoke("LoadInterstitialAd");
		Invoke("LoadInterstitialAd", delay);
	}

	private void LoadRewardedVideoAd()
	{
		// A held ad is not replaced. The answer to a request comes later through OnAdAvailable,
		// OnAdNotAvailable or OnRequestFail.
		if (!HasRewardedVideo ()) {
			Debug.Log ("AdManager.LoadRewardedVideoAd");
			RewardedVideoRequester.Create()
			.NotifyUserOnCompletion(false)
			.Request();
		}
	}

	private void LoadInterstitialAd()
	{
		if (!HasInterstitial ()) {
			Debug.Log ("AdManager.LoadInterstitialAd");
			InterstitialRequester.Create()
			.Request();
		}
	}

	/// <summary>
	/// The handlers are on static events, so OnDisable must remove these same six. A disabled
	/// manager misses any result that arrives in the meantime.
	/// </summary>
	private void OnEnable()
	{
		Debug.Log ("AdManager.OnEnable");
		// Register for broadcasted events
		FyberCallback.AdAvailable += OnAdAvailable;
		FyberCallback.AdNotAvailable += OnAdNotAvailable;
		FyberCallback.RequestFail += OnRequestFail;
		FyberCallback.AdStarted += OnAdStarted;
		FyberCallback.AdFinished += OnAdFinished;
		FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
	}

	private void OnDisable()
	{
		Debug.Log ("AdManager.OnDisable");
		// Un-Register broadcasted events
		FyberCallback.AdAvailable -= OnAdAvailable;
		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberCallback.RequestFail -= OnRequestFail;
		FyberCallback.AdStarted -= OnAdStarted;
		FyberCallback.AdFinished -= OnAdFinished;
		FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
	}

	// Native exceptions raised by underlying SDK will show here
	private void OnNativeExceptionReceivedFromSDK(string message)
	{
		Debug.LogError("AdManager.OnNativeExceptionReceivedFromSDK: " + message);
	}

	private void OnAdStarted(Ad ad)
	{
		Debug.Log ("AdManager.OnAdStarted - " + ad.AdFormat);
		if (GameSave.inst) {
			// Saving before muting lets OnAdFinished restore the player's own settings. Without
			// GameSave.inst, no sound state is touched.
			_sfxMute = GameSave.inst.sfxMute;
			_musicMute = GameSave.inst.musicMute;
			GameSave.inst.musicMute = true;
			GameSave.inst.sfxMute = true;
		}


	}

	private void OnAdFinished(AdResult result)
	{
		Debug.Log ("AdManager.OnAdFinished - " + result.AdFormat);
		if (GameSave.inst) {
			GameSave.inst.musicMute = _musicMute;
			GameSave.inst.sfxMute = _sfxMute;
		}

		if (result.AdFormat == AdFormat.INTERSTITIAL) {
			Debug.Log ("Interstitial closed with result: " + result.Status + " and message: " + result.Message);
			// The callback runs only when the ad reports CLOSE_FINISHED. Any other close drops it,
			// because the field is cleared below either way.
			if (_callback != null && (result.Message == "CLOSE_FINISHED"))
				ProcessDelay.Cell (_callback, 0f);

			_callback = null;

			// ShowInterstitial emptied the slot, so the next interstitial is requested one second
			// after this one closes.
			InvokeLoadInterstitialAd (1f);
		} 
		else if (result.AdFormat == AdFormat.REWARDED_VIDEO) {
			Debug.Log ("Rewarded video closed with result: " + result.Status + " and message: " + result.Message);
			if (_callback != null && (result.Message == "CLOSE_FINISHED"))
				ProcessDelay.Cell (_callback, 0f);

			_callback = null;

			InvokeLoadRewardedVideoAd (1f);
		}
	}

	private void OnAdAvailable(Ad ad)
	{
		Debug.Log ("AdManager.OnAdAvailable - " + ad.AdFormat);
		if (ad.AdFormat == AdFormat.INTERSTITIAL) {
			_interstitialAd = ad;
		} else if (ad.AdFormat == AdFormat.REWARDED_VIDEO) {
			_rewardedVideoAd = ad;
		}

	}

	private void OnAdNotAvailable(AdFormat adFormat)
	{
		Debug.Log ("AdManager.OnAdNotAvailable - " + adFormat);
		if (adFormat == AdFormat.REWARDED_VIDEO)
			InvokeLoadRewardedVideoAd (20f);
		if (adFormat == AdFormat.INTERSTITIAL)
			InvokeLoadInterstitialAd (20f);
	}

	/// <summary>
	/// The error does not say which format failed, so both are asked again after twenty seconds, as
	/// for no fill; a held ad skips its request.
	/// </summary>
	private void OnRequestFail(RequestError error)
	{
		Debug.LogError("AdManager.OnRequestError: " + error.Description);
		InvokeLoadRewardedVideoAd (20f);
		InvokeLoadInterstitialAd (20f);
	}

	public bool HasInterstitial()  { return _interstitialAd != null; }

	/// <summary>
	/// Returns false with no side effects when no interstitial is held. Otherwise it starts the
	/// stored ad and clears it, so each ad plays once, and the callback waits for OnAdFinished.
	/// </summary>
	public bool ShowInterstitial(Action callback)
	{
		Debug.Log ("AdManager.ShowInterstitial");
		if (HasInterstitial ()) {
			_callback = callback;

			_interstitialAd.Start ();
			_interstitialAd = null;
			return true;
		}
		return false;
	}

	public bool HasRewardedVideo()  { return _rewardedVideoAd != null; }
	/// <summary>
	/// Works like ShowInterstitial for the rewarded slot and shares the same callback field.
	/// </summary>
	public bool ShowRewardedVideo(Action callback)
	{
		Debug.Log ("AdManager.ShowRewardedVideo");
		if (HasRewardedVideo ()) {
			_callback = callback;

			_rewardedVideoAd.Start ();
			_rewardedVideoAd = null;
			return true;
		}

		return false;
	}
}
