/*
 * Shows the target only while the saved current level is below the roulette or chest unlock level
 * from Params.
 */
using UnityEngine;

public class UILockBtn : MonoBehaviour
{
	public GameObject target;
    public bool isRoulette;
    public bool isChest;

    void Awake ()
	{
		if ( target == null )
		{
			target = gameObject;
		}
	}

    void Start()
    {
        // With neither flag set, this default keeps the target shown for any real level.
        int unlockLevel = int.MaxValue;

        if (isRoulette)
            unlockLevel = Params.inst.unlockLevelRoulette;
        else
            if (isChest)
                unlockLevel = Params.inst.unlockLevelChest;
        
        target.SetActive(GameSave.inst.currentLevel < unlockLevel);
	}
}
