/*
 * Drives one task row in the task list from a GameTaskManager.TaskData: icon, localized
 * description, progress, completion mark and reward block. Init picks the animator controller and
 * fills the fields, and Refresh redraws the state-dependent parts. Toggling the row selects a map
 * level and can open a redirect panel. The reward button hands the reward to GameTaskManager and
 * starts the fly-out or unlock effect. Anim_TaskComplete removes the row and hides the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIGameTaskItem : MonoBehaviour {

    public Image icon;
    public Text description;
    public GameObject completeState;
    public Text progress;
    public Text levelNumText;

    public LayoutElement layoutElement;
    public GameObject rewardObj;
    public Image rewardIcon;
    public Button rewardGetBtn;
    public Text rewardTileText;
    public Text rewardCountText;

    public RuntimeAnimatorController rewardController;
    public RuntimeAnimatorController normalController;

    /// <summary>
    /// Filled from this object's own components in Awake when not assigned in the inspector.
    /// </summary>
    private Animator _animator;
    [SerializeField]
    private Toggle _toggle;

    GameTaskManager.TaskData _data;


    private void Awake(){
        if(_animator == null){
            _animator = GetComponent<Animator>();
        }

        if(_toggle == null){
            _toggle = GetComponent<Toggle>();
        }
    }

    /// <summary>
    /// Every enable resets the toggle to off, so a re-shown row starts deselected.
    /// </summary>
    void OnEnable(){
        if(_toggle){
            _toggle.isOn = false;
        }

        // A completed row that is enabled again has its "anim" fast-forwarded. Updating by the
        // largest frame step until normalizedTime reaches 1 shows the finished pose at once.
        if(completeState && completeState.activeSelf){
            completeState.SetActive(true);
            Animator ani = completeState.GetComponent<Animator>();
            if(ani){
                ani.Play("anim");
                var stateInfo = ani.GetCurrentAnimatorStateInfo(0);
                do{
                    ani.Update(Time.maximumDeltaTime);
                    stateInfo = ani.GetCurrentAnimatorStateInfo(0);
                }while(stateInfo.normalizedTime < 1f);
            }
        }
    }

    /// <summary>
    /// The panel clones an inactive template, so Awake has not run yet when Init is called. Init
    /// calls it directly. The later SetActive(true) triggers Awake again, and the null guards make
    /// that second run a no-op.
    /// </summary>
    public void Init(GameTaskManager.TaskData data){
        Awake();

        // The reward and normal rows use different animator controllers. This must be set before
        // activation so OnEnable and the later animations use the right one.
        if(_animator){
            if(data.isReward){
                _animator.runtimeAnimatorController = rewardController;
            }else{
                _animator.runtimeAnimatorController = normalController;
            }
        }
        gameObject.SetActive(true);
        _data = data;

        icon.sprite = _data.icon;
        // Resets any height the row grew to, back to its minimum.
        layoutElement.preferredHeight = layoutElement.minHeight;

        I2.Loc.Localize loc = description.GetComponent<I2.Loc.Localize>();
        if(loc){
            loc.Term = data.descr;
            // The localized text takes the task's level range as 1-based numbers. For example,
            // level 4 and levelEnd 9 are shown as 5 and 10.
            description.text = string.Format(I2.Loc.ScriptLocalization.Get(loc.Term), (data.level + 1), (data.levelEnd + 1));
        }else{
            description.text = data.descr;
        }

        Refresh();
    }

    /// <summary>
    /// Can be called again after the task data changes. It only reads _data, so Init must have run
    /// first.
    /// </summary>
    public void Refresh(){
        if(completeState){
            completeState.SetActive(_data.isComplete);
        }

        if(progress){
            if(_data.isStatTask){
                progress.gameObject.SetActive(true);
                progress.text = string.Format("{0}/{1}", _data.curValue, _data.needValue);
            }else{
                // Non-stat tasks hide the progress text; a stat task shows it again.
                progress.gameObject.SetActive(false);
            }
        }

        // The level badge is shown only for unique tasks and always shows the 1-based level.
        if(levelNumText){
            levelNumText.gameObject.SetActive(_data.unique);
            levelNumText.text = (_data.level + 1).ToString();
        }

        if(rewardObj){
            rewardObj.SetActive(_data.isReward);
        }

        if(_data.isReward){
            if(rewardIcon){
                rewardIcon.sprite = GameController.assets.GetSprite( _data.rewardType.ToString() + "_icon");
            }
            // The "get" button and the reward title replace each other, depending on whether the
            // reward can be collected now.
            if(rewardGetBtn){
                rewardGetBtn.gameObject.SetActive(_data.canReceive);
            }
            if(rewardTileText){
                rewardTileText.gameObject.SetActive(!_data.canReceive);
            }
            if(rewardCountText){
                // Coins show the bare amount, and other rewards show it with a plus sign. For
                // example, 3 steps reads "+3".
                if(_data.rewardType == RewardType.Coins){
                    rewardCountText.text = _data.rewardNum.ToString();
                }else{
                    rewardCountText.text = "+" + _data.rewardNum;
                }
            }
        }
    }

    /// <summary>
    /// Receives the row toggle's value. Clearing the map selection with -1 happens when the last
    /// toggle in the group turns off, and for any completed task.
    /// </summary>
    public void OnValueChanged(bool value){
        if(_animator){
            _animator.SetBool("IsOn", value);
        }

        if(!value && !_toggle.group.AnyTogglesOn()){
            MapUI.current.TaskSelectLevel(-1);
        }

        if(_data.isComplete){
            MapUI.current.TaskSelectLevel(-1);
        }else{
            if(value){
                // For a level range, the current save level is clamped into [level, levelEnd].
                // With a range of 10 to 20, current level 5 selects 10, 25 selects 20, and 15
                // stays 15. A negative levelEnd means a single-level task.
                if(_data.levelEnd >= 0){
                    int n = GameSave.inst.currentLevel;
                    if(_data.level >= n){
                        n = _data.level;
                    }else{
                        if(_data.levelEnd < n){
                            n = _data.levelEnd;
                        }
                    }
                    MapUI.current.TaskSelectLevel(n);
                }else{
                    MapUI.current.TaskSelectLevel(_data.level);
                }

                // A task with a redirect name also queues the panel of that name, if PanelManager
                // finds one.
                if(!string.IsNullOrEmpty(_data.redirect)){
                    var panel = PanelManager.GetPanel( _data.redirect );
                    if(panel){
                        panel.ShowQueue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hands the reward to GameTaskManager first. Then coins, chests, roulette and lives fly from
    /// the icon's parent, which is then hidden. Booster-type rewards open the unlock-bonus panel
    /// 0.5 s later, anchored at the get button. None does nothing.
    /// </summary>
    public void OnClickReciveBtn(){
        GameTaskManager.inst.ReciveReward(_data);
        switch(_data.rewardType){
            case RewardType.None:
                break;
            case RewardType.Coins:
            case RewardType.UnlockChest:
            case RewardType.UnlockRoulette:
            case RewardType.Life:
            case RewardType.LifeUnlim:
                Anim_PlayComplete();
                UIPlayerPanel.current.AddRewardFx(rewardIcon.transform.parent, _data.rewardNum, false);
                rewardIcon.transform.parent.gameObject.SetActive(false);
                break;
            case RewardType.Steps:
            case RewardType.Twist:
            case RewardType.Mix:
            case RewardType.Firework:
            case RewardType.Del:
            case RewardType.Broom:
            case RewardType.Boer:
            case RewardType.Bomb:
            case RewardType.FireworkGame:
                Anim_PlayComplete();
                UIUnlockBonusPanel.inst.SetPivot(rewardGetBtn.transform.position);
                ProcessDelay.Cell<RewardType>(UIUnlockBonusPanel.inst.ShowUnlock, 0.5f, _data.rewardType);
                break;
        }
    }

    private void Anim_PlayComplete(){
        if(_animator){
            _animator.Play("complete");
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so _data is still read below. For booster
    /// rewards with a pending completed task, canNexLevelFx is cleared so the panel's OnHide skips
    /// the new-level check. For currency rewards, the panel hides only while a completed task is
    /// pending.
    /// </summary>
    private void Anim_TaskComplete(){
        Destroy(gameObject);
        switch(_data.rewardType){
            case RewardType.None:
                break;
            case RewardType.Coins:
            case RewardType.UnlockChest:
            case RewardType.UnlockRoulette:
            case RewardType.Life:
            case RewardType.LifeUnlim:
                if(GameTaskManager.inst.taskComplete != null){
                    UIGameTaskPanel.inst.Hide();
                }
                break;
            case RewardType.Steps:
            case RewardType.Twist:
            case RewardType.Mix:
            case RewardType.Firework:
            case RewardType.Del:
            case RewardType.Broom:
            case RewardType.Boer:
            case RewardType.Bomb:
            case RewardType.FireworkGame:
                if(GameTaskManager.inst.taskComplete != null){
                    UIGameTaskPanel.canNexLevelFx = false;
                }
                UIGameTaskPanel.inst.Hide();
                break;
        }
    }


    public void CompleteAnim(){
        StartCoroutine(_CompleteAnim());
    }

    /// <summary>
    /// After a 0.3 s pause, the row is turned on and the completion mark is shown and animated.
    /// </summary>
    IEnumerator _CompleteAnim(){
        yield return new WaitForSeconds(0.3f);
        if(_toggle){
            _toggle.isOn = true;
        }
        completeState.SetActive(true);
        Animator ani = completeState.GetComponent<Animator>();
        if(ani){
            ani.Play("anim");
        }
    }

}
