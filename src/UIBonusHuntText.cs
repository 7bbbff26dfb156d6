/*
 * Countdown label for either the bonus chest or the roulette cooldown, chosen by isRoulette and
 * refreshed every frame from that panel's static current instance. While the timer runs, the
 * container is shown and the text reads hours, minutes and seconds. Otherwise the container is
 * hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBonusHuntText : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private GameObject container;

    public bool isRoulette;

    private void Awake()
    {
        if (text == null) text = GetComponent<Text>();
    }

    void Start()
    {
        Refresh();
    }
	
	void LateUpdate ()
    {
	    Refresh();
	}

    private void Refresh()
    {
        // Each label hides while its own panel is missing.
        if (isRoulette ? UIRoulettePanel.current == null : UIBonusHuntPanel.current == null)
        {
            if (container != null) container.SetActive(false);
            return;
        }

        if (isRoulette) Refresh(UIRoulettePanel.current.IsLockTimer(), UIRoulettePanel.current.GetUnlockDataTime());
        else Refresh(UIBonusHuntPanel.current.IsLockTimer(), UIBonusHuntPanel.current.GetTimeNextBonus());
    }

    private void Refresh(bool isTimer, DateTime time)
    {
        if (container != null) container.SetActive(isTimer);
        if (isTimer)
        {
            var timeDelta = time - GameController.timeNow;
            if (text != null)
                if (timeDelta.TotalMinutes > 0) text.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeDelta.Hours, timeDelta.Minutes, timeDelta.Seconds);
                else text.text = string.Empty;
        }
    }
}
