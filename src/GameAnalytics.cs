/*
 * Reports game events such as level progress, purchases, ads, ratings and notification settings as
 * named Unity Analytics custom events, each with its own parameter dictionary. Each Send method
 * builds its dictionary and passes it to SendEvent, which checks IsEnabled before calling
 * Analytics.CustomEvent. IsEnabled returns false, so events are built but none is sent, and Awake
 * skips initialization. Awake also records the first instance in the static inst property.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class GameAnalytics : MonoBehaviour {





	private void InitializeFlurry()
	{

	}

	private void InitializeDev2Dev()
	{

	}

	/// <summary>
	/// Awake and both SendEvent overloads check this, so its result gates both initialization and
	/// all sending.
	/// </summary>
	private static bool IsEnabled()
	{
		return false;
	}



	/// <summary>
	/// Sends two events per call: LEVEL_START with the level and try count, and a separate
	/// LEVEL_DAY with the level and day.
	/// </summary>
	public static void SendStartLevel(int levelNum, int tryCount, int day) {
		var eventName = "LEVEL_START";
		var parameters =  new Dictionary<string, object>();
		// Each key is added once per dictionary, because Dictionary.Add throws on a repeated key.
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		SendEvent(eventName, parameters);

		var dayEventName = "LEVEL_DAY";
		var dayParameters =  new Dictionary<string, object>();
		dayParameters.Add("Level", levelNum);
		dayParameters.Add("Day", day);
		SendEvent(dayEventName, dayParameters);
	}

	/// <summary>
	/// Quit adds StepsCount and CountMovesBuy to the keys LEVEL_START sends, but carries no day.
	/// </summary>
	public static void SendQuitLevel(int levelNum, int tryCount, int stepsCount, int countMovesBuy) {
		var eventName = "LEVEL_QUIT"; 
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("CountMovesBuy", countMovesBuy);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// Complete and lose events carry the same keys, except LeftSteps here versus LeftGoalsTotal in
	/// SendLoseLevel.
	/// </summary>
	public static void SendCompleteLevel(int levelNum, int tryCount, int stepsCount, int leftSteps, int countMovesBuy, int moneysUsed, int totalMoneys) {
		var eventName = "LEVEL_COMPLETE"; 
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("LeftSteps", leftSteps);
		parameters.Add("CountMovesBuy", countMovesBuy);
		parameters.Add("MoneysUsed", moneysUsed);
		parameters.Add("TotalMoneys", totalMoneys);
		SendEvent(eventName, parameters);
	}

	public static void SendLoseLevel(int levelNum, int tryCount, int stepsCount, int leftGoalsTotal, int countMovesBuy, int moneysUsed, int totalMoneys) {
		var eventName = "LEVEL_LOSE"; 
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("LeftGoalsTotal", leftGoalsTotal);
		parameters.Add("CountMovesBuy", countMovesBuy);
		parameters.Add("MoneysUsed", moneysUsed);
		parameters.Add("TotalMoneys", totalMoneys);
		SendEvent(eventName, parameters);
	}

	public static void SendBuyMoves(int levelNum, int tryCount, int stepsCount, int countMovesBuy, int price) {
		// Besides BUY_MOVES, the purchase goes to d2dInAppPurchase with stepsCount as the amount
		// and price in coins.
		d2dInAppPurchase("moves", "moves", stepsCount, price, "coins");

		var eventName = "BUY_MOVES"; 
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("Price", price);
		parameters.Add("CountMovesBuy", countMovesBuy);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// Unlike SendUseBonus, no StepsCount is sent.
	/// </summary>
	public static void SendUseStartBonus(int levelNum, int tryCount, string bonusName) {
		var eventName = "USE_START_BONUS";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("BonusName", bonusName);
		SendEvent(eventName, parameters);
	}

	public static void SendUseBonus(int levelNum, int tryCount, int stepsCount, string bonusName) {
		var eventName = "USE_BONUS";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("BonusName", bonusName);
		SendEvent(eventName, parameters);
	}

	public static void SendBuyLifes(int level, int lifes, int price, bool ads = false) {
		// When ads is true, the in-app purchase report is skipped. BUY_LIFES is sent either way,
		// with the flag under Ads.
		if (!ads) {
			d2dInAppPurchase("lifes", "lifes", lifes, price, "coins");
		}

		var eventName = "BUY_LIFES";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", level);
		parameters.Add("Lifes", lifes);
		parameters.Add("Price", price);
		parameters.Add("Ads", ads);
		SendEvent(eventName, parameters);
	}

	public static void SendBuyBonus(int levelNum, int tryCount, int stepsCount, string bonusName, int bonusCount, int price, bool ads) {
		if (!ads) {
			// Same rule as SendBuyLifes: a purchase report is made only when ads is false, using
			// the bonus name as its id and bonusCount as its amount.
			d2dInAppPurchase(bonusName, "bonus", bonusCount, price, "coins");
		}

		var eventName = "BUY_BONUS";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("BonusName", bonusName);
		parameters.Add("Price", price);
		parameters.Add("Ads", ads);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// Price is a float here, unlike the int prices elsewhere, and no in-app purchase report is
	/// made.
	/// </summary>
	public static void SendBuyCoins(int levelNum, int tryCount, int stepsCount, int countCoins, float price, bool ads = false) {
		var eventName =  "BUY_COINS";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", levelNum);
		parameters.Add("TryCount", tryCount);
		parameters.Add("StepsCount", stepsCount);
		parameters.Add("Coins", countCoins);
		parameters.Add("Price", price);
		parameters.Add("Ads", ads);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// Roulette and magic box events carry the same two keys, Level and Price.
	/// </summary>
	public static void SendUseRoulette(int level, int price) {
		var eventName = "USE_ROULETTE";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", level);
		parameters.Add("Price", price);
		SendEvent(eventName, parameters);
	}

	public static void SendUseMagicBox(int level, int price) {
		var eventName = "USE_MAGIC_BOX";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", level);
		parameters.Add("Price", price);
		SendEvent(eventName, parameters);
	}

	public static void SendRate(int rate) {
		var eventName = "SEND_RATE";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Rate", rate);
		SendEvent(eventName, parameters);
	}

	public static void SendRateLater() {
		var eventName = "RATE_LATER";
		// The one-argument overload passes null parameters to Analytics.CustomEvent.
		SendEvent(eventName);
	}

	public static void SendIOSNotification(int Alert, int Badge, int Sound) {
		var eventName = "IOS_NOTIFICATION";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Alert", Alert);
		parameters.Add("Badge", Badge);
		parameters.Add("Sound", Sound);
		SendEvent(eventName, parameters);

		var firstEventName = "IOS_NOTIFICATION_FIRST";
		var firstParameters =  new Dictionary<string, object>();
		// FIRST reduces the three values to one bool that is true when any is nonzero: (0, 1, 0)
		// gives true, and (0, 0, 0) gives false.
		firstParameters.Add("enabled", Alert != 0 || Badge != 0 || Sound != 0);
		SendEvent(firstEventName, firstParameters);
	}

	public static void SendIOSNotificationSecond(bool enabled) {
		var eventName = "IOS_NOTIFICATION_SECOND";
		var parameters =  new Dictionary<string, object>();
		// IOS_NOTIFICATION_FIRST sends a bool, but this flag is sent as the integer 1 or 0.
		parameters.Add("enabled", enabled? 1: 0);
		SendEvent(eventName, parameters);
	}

	public static void SendInterstitialAdStart(int level) {
		// Ad and purchase events use lowercase keys such as level, while level events use Level,
		// so a query must match each event's exact key.
		var eventName = "INTERSTITIAL_AD_START";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		SendEvent(eventName, parameters);
	}

	public static void SendInterstitialAdComplete(int level) {
		var eventName = "INTERSTITIAL_AD_COMPLETE";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		SendEvent(eventName, parameters);
	}

	public static void SendTakePrize(string prize) {
		var eventName = "TAKE_PRIZE";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Prize", prize);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// taskName goes under the key Task.
	/// </summary>
	public static void SendTakeTaskReward(int level, string reward, string taskName, int taskLevel, int totalMoney) {
		var eventName = "TAKE_TASK_REWARD";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("Level", level);
		parameters.Add("Reward", reward);
		parameters.Add("Task", taskName);
		parameters.Add("TaskLevel", taskLevel);
		parameters.Add("TotalMoney", totalMoney);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// isHasAd and adType are forwarded as given; nothing here checks whether an ad is held.
	/// </summary>
	public static void SendShowAd(int isHasAd, string adType) {
		var eventName = "SHOW_AD";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("isHasAd", isHasAd);
		parameters.Add("adType", adType);
		SendEvent(eventName, parameters);
	}

	public static void SendAdEarn(int count, string type) {
		var eventName = "AD_EARN";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("count", count);
		parameters.Add("type", type);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// The three purchase events share the level and offer keys. The restore and validate events
	/// below carry only level.
	/// </summary>
	public static void SendPurchaseStart(int level, int offer) {
		var eventName = "PURCHASE_START";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		parameters.Add("offer", offer);
		SendEvent(eventName, parameters);
	}

	public static void SendPurchaseFail(int level, int offer) {
		var eventName = "PURCHASE_FAIL";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		parameters.Add("offer", offer);
		SendEvent(eventName, parameters);
	}

	public static void SendPurchaseSuccess(int level, int offer) {
		var eventName = "PURCHASE_SUCCESS";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		parameters.Add("offer", offer);
		SendEvent(eventName, parameters);
	}

	public static void SendPurchaseRestoreStart(int level) {
		var eventName = "PURCHASE_RESTORE_START";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		SendEvent(eventName, parameters);
	}

	public static void SendPurchaseRestoreSuccess(int level) {
		var eventName = "PURCHASE_RESTORE_SUCCESS";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		SendEvent(eventName, parameters);
	}

	public static void SendPurchaseRestoreFail(int level) {
		var eventName = "PURCHASE_RESTORE_FAIL";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		SendEvent(eventName, parameters);
	}

	/// <summary>
	/// Validation failure has its own event, separate from PURCHASE_FAIL, and carries only the
	/// level.
	/// </summary>
	public static void SendPurchaseValidateFail(int level) {
		var eventName = "PURCHASE_VALIDATE_FAIL";
		var parameters =  new Dictionary<string, object>();
		parameters.Add("level", level);
		SendEvent(eventName, parameters);
	}

	public static void SendEvent(string eventName) {
		if (!IsEnabled())
			return;

		Analytics.CustomEvent(eventName, null);
	}

	public static void SendEvent(string eventName, Dictionary<string, object> parameters) {
		if (!IsEnabled())
			return;

		// A null dictionary is routed to the one-argument overload, which checks IsEnabled again
		// and sends no parameters.
		if (parameters == null) {
			SendEvent(eventName);
		} else {
			Analytics.CustomEvent(eventName, parameters);
		}
	}

	#region InstanceTools
	/// <summary>
	/// Only Awake sets this, and only for the first GameAnalytics to run it.
	/// </summary>
	public static GameAnalytics inst { get; private set; }

	void Awake() {
		// Later instances return here without initializing or replacing inst, and they stay in the
		// scene.
		if (inst != null)
			return;

		inst = this;

		// Initialization runs only for the instance that became inst, and only when IsEnabled
		// allows it.
		if (IsEnabled ()) {
			InitializeFlurry ();
			InitializeDev2Dev ();
		}
	}
	#endregion
	public static void d2dLevelUp(int newLevelNum, string currencyName, int currencyValue) {
	}

	public static void d2dCurrencyAccrual(int amount, string currencyName, bool purchased) {
	}

	public static void d2dInAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency) {
	}

	public static void d2dRealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode) {
	}

	public static void d2dCompleteTutorial(int tutorialStep ) {
	}
}
