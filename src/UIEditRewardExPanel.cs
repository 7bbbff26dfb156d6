/*
 * Copies a level's rewardEx coeff, count and coins into three input fields and parses them back on
 * Save. float.Parse and int.Parse throw if a field holds empty or non-numeric text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditRewardExPanel : MonoBehaviour {

    public InputField coeff;
    public InputField count;
    public InputField coins;

    public void Init(LevelManager.LevelData level)
    {
        coeff.text = level.rewardEx.coeff.ToString();
        count.text = level.rewardEx.count.ToString();
        coins.text = level.rewardEx.coins.ToString();
    }
    public void Save(LevelManager.LevelData level)
    {
        level.rewardEx.coeff = float.Parse(coeff.text);
        level.rewardEx.count = int.Parse(count.text);
        level.rewardEx.coins = int.Parse(coins.text);
    }
}
