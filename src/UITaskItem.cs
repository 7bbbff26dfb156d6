/*
 * Shows one requirement's target number and, when both markers are assigned, turns on either the
 * done or the fail marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskItem : MonoBehaviour
{
    public Image icon;
    public Text num;
    public GameObject done;
    public GameObject fail;

    public void Init(string statName, int need, bool isDone)
    {
        num.text = need.ToString();
        // For the stars requirement, the number becomes the score the selected level needs for
        // that many stars.
        if (statName == "t_stars")
            num.text = LevelManager.inst.selectLevelData.GetScoreByStars(need).ToString();

        if (done != null && fail != null)
        {
            done.SetActive(isDone);
            fail.SetActive(!isDone);
        }
    }
}
