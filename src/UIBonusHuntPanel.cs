/*
 * Runs a bonus chest panel. The player opens the chest to get a random prize from the awards list,
 * and the first opening starts a cooldown. While the cooldown runs, each further opening costs
 * premium currency, and the price rises with every extra opening. The number of openings in the
 * current cycle (countLock) and the cooldown end time are both kept in GameSave, so they survive a
 * restart. LateUpdate keeps checking the timer and resets countLock once the time has passed,
 * which brings the free get button back. The static current property lets other UI, such as the
 * countdown label, read the timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIBonusHuntPanel : UIBasePanel
{
    public const string kTimerKey = "bh_time";

    public static UIBonusHuntPanel current { get; private set; }

    public GameObject getBtn;
    public GameObject unlockBtn;
    public GameObject thanksBtn;
    public Text costUnlock;
    public Text itemDescription;
    public Text itemName;
    public Transform ches;
    public Transform prizeContainer;

    /// <summary>
    /// MinValue means no cooldown has been recorded, so IsLockTimer reports false until a chest is
    /// opened.
    /// </summary>
    private DateTime _unlockDataTime = DateTime.MinValue;

    private int countLock
    {
        get { return GameSave.GetData("bh_cl", 0); }
        set { GameSave.SetData("bh_cl", value); }
    }

    /// <summary>
    /// Price of the next paid opening. For example, with priceFirstUnlock 10, priceUnlockNext 5 and
    /// countLock 3 it is 10 + 2*5 = 20. At countLock 0 the unlock button is hidden, so this value
    /// is never offered.
    /// </summary>
    int currPriceUnlock { get { return Params.inst.priceFirstUnlock + (countLock - 1) * Params.inst.priceUnlockNext; } }

    private Animator _chestAnimator;

    public List<string> awards;

    protected override void Awake()
    {
        base.Awake();

        current = this;

        _chestAnimator = ches.GetComponent<Animator>();

        var date = GameSave.GetData(kTimerKey, string.Empty);
        // The stored time is written in the round-trip format of the invariant culture, so it reads
        // back the same whatever the device's culture.
        if (!string.IsNullOrEmpty(date)) _unlockDataTime = DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    protected override void OnShow()
    {
        base.OnShow();

        _chestAnimator.Play("closed");
        thanksBtn.SetActive(false);
        RefreshTimer();
        RefreshBtns();
    }

    public bool IsLockTimer()
    {
        return GameController.timeNow < GetTimeNextBonus();
    }

    private void LateUpdate()
    {
        RefreshTimer();
    }

    private void RefreshTimer()
    {
        // The reset happens only when something was opened and the cooldown has expired, so
        // RefreshBtns runs once per expiry rather than every frame.
        if (countLock > 0 && !IsLockTimer())
        {
            countLock = 0;
            RefreshBtns();
        }
    }

    public DateTime GetTimeNextBonus()
    {
        return _unlockDataTime;
    }

    private void RefreshBtns()
    {
        bool isTimerLock = countLock > 0;
        // While the thanks button shows, a prize is on screen, so get and unlock both stay hidden
        // until AcceptPrize hides it.
        getBtn.SetActive(!isTimerLock && !thanksBtn.activeSelf);
        unlockBtn.SetActive(isTimerLock && !thanksBtn.activeSelf);
        costUnlock.text = currPriceUnlock.ToString();
    }

    public void TryUnlock()
    {
        if (GameSave.inst.TrySpendPrem(currPriceUnlock))
        {
            // currPriceUnlock is read before OnClickGetBtn raises countLock, so analytics logs the
            // price actually paid.
            GameAnalytics.SendUseMagicBox(GameSave.inst.currentLevel + 1, currPriceUnlock);
            OnClickGetBtn();
        }
        else
        {
            var panel = PanelManager.GetPanel("MsgNoCoins");
            panel.ShowQueue();
        }
    }

    public void OnClickGetBtn()
    {
        // Only the first opening in a cycle sets the cooldown end. Paid openings raise countLock,
        // and with it the next price, without extending the timer.
        countLock++;
        if (countLock == 1)
        {
            _unlockDataTime = GameController.timeNow.AddMinutes(Params.inst.chestTimeSpawnFree);
            // Saved in the round-trip "o" format so that Awake can parse it back exactly.
            GameSave.SetData(kTimerKey, _unlockDataTime.ToString("o", CultureInfo.InvariantCulture));
        }
        Sounds.inst.TakePrize();

        GameStatistic.SendVar(StatID.OpenBox, 1);

        // Clears the previous prize model but keeps the child named "shine". Destroy takes effect
        // at the end of the frame, so childCount does not shrink during the loop.
        for (int i = 0; i < prizeContainer.childCount; ++i)
        {
            var child = prizeContainer.GetChild(i);
            if (child.name != "shine") Destroy(child.gameObject);
        }

        var prize = PrizeManager.inst.GetRandomPrizeByNames(awards);
        PrizeManager.inst.AcceptPrize(prize);

        if (itemDescription) itemDescription.GetComponent<Localize>().Term = prize.desc;
        if (itemName) itemName.GetComponent<Localize>().Term = prize.name;

        GameObject goItem = Instantiate(prize.Prefab);
        goItem.transform.SetParent(prizeContainer, false);

        _chestAnimator.Play("open");

        getBtn.SetActive(false);
        unlockBtn.SetActive(false);
        thanksBtn.SetActive(true);
    }

    /// <summary>
    /// Second step after an opening: it hides the thanks button and plays the chest's show
    /// animation. RefreshBtns then shows get or unlock according to countLock.
    /// </summary>
    public void AcceptPrize()
    {
        thanksBtn.SetActive(false);
        _chestAnimator.Play("show");

        RefreshBtns();
    }
}
