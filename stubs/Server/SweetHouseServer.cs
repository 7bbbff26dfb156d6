// Stand-in for the game's server (SweetHouseServer): it checks a purchase receipt, trusting only the receipts the
// store stand-in issued (StandInStore.Issued), and answers on the next frame to the InAppPurchase component beside
// it (OnServerVerifySeccess(transactionId, receipt) or OnServerVerifyFail()), called by name: stubs cannot see the game.
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class SweetHouseServer : MonoBehaviour
{
	public static SweetHouseServer inst { get; private set; }

	void Awake()
	{
		inst = this;
	}

	public void VerifyBuyItem(string receipt, bool flag)
	{
		Debug.Log("SweetHouseServer: verify " + receipt);
		StartCoroutine(Answer(receipt));
	}

	IEnumerator Answer(string receipt)
	{
		yield return null;
		if (StandInStore.Issued(receipt))
			Reply("OnServerVerifySeccess", (string)JObject.Parse(receipt)["TransactionID"], receipt);
		else
			Reply("OnServerVerifyFail");
	}

	void Reply(string method, params object[] args)
	{
		foreach (var c in GetComponents<MonoBehaviour>())
		{
			var m = c.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			if (c.GetType().Name == "InAppPurchase" && m != null)
				m.Invoke(c, args);
		}
	}
}
