/*
 * Fills the level win panel. It shows either a first-win bonus amount or the score, counts the
 * score up, and reveals the earned stars one by one with Invoke. Closing the panel moves a visible
 * bonus into the migrate-reward panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Fx;

public class UILevelResultWin : UIBasePanel {

	[SerializeField]
	private Text scoreText;

	[SerializeField]
	private Text levelText;

	[SerializeField]
	private Transform stars;
	
	public float showStarsDelay;
	public float showStarBetweenDelay = 0.5f;

	private int curStar;

	[SerializeField]
	private Text rewardCountText;


	protected override void OnShow () {
        base.OnShow();

		// cc minus one is passed as the number of earlier wins to pick the first-win bonus.
		int earlierWins = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).cc - 1;
		
		int bonusAward = LevelManager.inst.selectLevelData.GetFirstRewardCount(earlierWins);
		if(rewardCountText){
			// A positive bonus shows the reward block and hides the score block. Zero or less does
			// the opposite.
			rewardCountText.transform.parent.gameObject.SetActive(bonusAward > 0);
			rewardCountText.text = bonusAward.ToString();
		}

		if(scoreText){
			scoreText.transform.parent.gameObject.SetActive(bonusAward <= 0);
		}
		
		levelText.text = string.Format(I2.Loc.ScriptLocalization.Get(levelText.GetComponent<I2.Loc.Localize>().Term), LevelManager.inst.selectLevel + 1);

		int score = (int)GameStatistic.inst.GetStatValue("t_score");
		// With stars present, the score counts up from 0 over 1 s. Without them it is set
		// directly.
		if(scoreText && scoreText.gameObject.activeInHierarchy){
			if(stars != null){
				scoreText.text = "0";
				scoreText.SendMessage("AddEffect", new Fx.UICounterFx(scoreText, 1f, score));
			}else{
				scoreText.text = score.ToString();
			}
		}

		if(stars != null){
			int numStars = LevelManager.inst.selectLevelData.GetStarsByScore(score);
			curStar = 0;
			// All stars start hidden, and the first numStars are revealed at staggered times. With
			// showStarsDelay 1 and 3 stars, they appear at 1.0, 1.5 and 2.0 s.
			for(int i = 0; i < stars.childCount; ++i){
				stars.GetChild(i).gameObject.SetActive(false);
				if(i < numStars){
					Invoke("ShowStar", showStarsDelay + showStarBetweenDelay * i);
				}
			}
		}
	}

    protected override void OnKeyBack(){
        GameUI.current.SummaryPanel.OnCloseClick();
    }

    protected override void OnHide(){
        base.OnHide();
        // A bonus shown in OnShow flies from its block with its displayed text.
        if(rewardCountText && rewardCountText.gameObject.activeInHierarchy){
            UIMigrateRewardPanel.inst.MoveFrom( rewardCountText.transform.parent, rewardCountText.text);
        }
    }

	private void ShowStar(){
		GameSfx.GetStar();
		// curStar starts from 0 at each OnShow.
		stars.GetChild(curStar).gameObject.SetActive(true);
		curStar++;
	}

	public void OnClickCloseBtn(){
		GameController.GotoMap();
	}
}
