using UnityEngine;

/// <summary>
/// Tuning values, set in the inspector of the persistent object.
/// </summary>
public class Params : MonoBehaviour
{
	public static Params inst { get; private set; }

	[Header("Game")]
	public float hintTime;				// seconds without a move before the hint shows
	public float showOutStepDelay;		// seconds from the last move to the end-of-level panel
	public int priceSteps;				// coins for more moves
	public int stepsAddOfBuy;			// moves a purchase adds

	[Header("Map")]
	public float newLevelFxDelay;		// seconds before the new-level effect on the map
	public int unlockLevelChest;		// current level from which the chest is open
	public int unlockLevelRoulette;		// current level from which the roulette is open

	[Header("Chest")]
	public int priceFirstUnlock;		// coins for the first early opening
	public int priceUnlockNext;			// added for each next one
	public float chestTimeSpawnFree;	// minutes until the chest is free again

	[Header("FX")]
	public float fadingSoundTimeFx;		// seconds of a music fade
	public AnimationCurve doubleBubbleCurve;	// scale over a panel element's pop-in (0..1)

	void Awake()
	{
		inst = this;
	}
}
