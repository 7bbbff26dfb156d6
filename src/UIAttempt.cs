/*
 * Drives the attempts panel of the paywall every frame, reading and advancing the shared
 * UnlockMobile.attempt timer and the UnlockMobile offer state. Refresh chooses which of the play,
 * count and countdown texts is shown, and formats them through a localization term when the text
 * carries one. It also switches the ad button between its enabled and disabled textures.
 * RefreshStock shows the offer child that matches the current offer group.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAttempt : MonoBehaviour
{
    public GameObject content;
    public Text countText;
    public Text timeText;
    public Text txtAdPlay;
    public Button adBtn;
    public Transform stockGroup;
    public Text timeOfferText;
    public GameObject offserGroupGO;

    public Texture2D texBtnNormal;
    public Texture2D texBtnDisable;

    /// <summary>
    /// Runs one refresh at once so the panel shows current values on the frame it is enabled.
    /// </summary>
    void OnEnable()
    {
        Update();
    }

    void Update()
    {
        Refresh();
        RefreshStock();
    }

    void Refresh()
    {
        if (content == null)
            return;

        content.SetActive(GameSave.inst.currentLevel >= UnlockMobile.LEVEL_LOCK && WndPayWALL.current.withLevel);

        System.DateTime nowTime = GameController.timeNow;
        // Advancing the shared timer here can return attempts, which changes count before the
        // texts below read it.
        UnlockMobile.attempt.Update(nowTime);

        // One state text appears at a time: a full counter shows the play text, 1 to max-1 shows
        // the count, and 0 shows the countdown.
        txtAdPlay.gameObject.SetActive(UnlockMobile.attempt.isFull);
        countText.gameObject.SetActive(!UnlockMobile.attempt.isFull && UnlockMobile.attempt.count > 0);
        timeText.gameObject.SetActive(UnlockMobile.attempt.count == 0);

        I2.Loc.Localize localize = countText.GetComponent<I2.Loc.Localize>();
        if (localize)
        {
            // The term translation is used as a format string taking count and maximum, such as 3
            // and 5; without a term the text becomes "3/5".
            countText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(localize.Term), UnlockMobile.attempt.count, UnlockMobile.attempt.countMax);
        }
        else
        {
            countText.text = string.Format("{0}/{1}", UnlockMobile.attempt.count, UnlockMobile.attempt.countMax);
        }

        if (UnlockMobile.attempt.isFull)
        {
            timeText.text = string.Empty;
        }
        else
        {
            System.TimeSpan restoreTime = UnlockMobile.attempt.GetTimeSpan(nowTime);
            localize = timeText.GetComponent<I2.Loc.Localize>();
            if (localize)
            {
                timeText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(localize.Term), string.Format("{0:d2}:{1:d2}:{2:d2}", restoreTime.Hours, restoreTime.Minutes, restoreTime.Seconds));
            }
            else
            {
                timeText.text = string.Format("{0:d2}:{1:d2}:{2:d2}", restoreTime.Hours, restoreTime.Minutes, restoreTime.Seconds);
            }

        }

        adBtn.interactable = UnlockMobile.attempt.have;
        Texture2D curTexBtn = UnlockMobile.attempt.have ? texBtnNormal : texBtnDisable;

        // Creating a sprite only when the texture differs avoids allocating a new sprite every
        // frame.
        if (adBtn.image.sprite.texture != curTexBtn)
        {
            adBtn.image.sprite = Sprite.Create(curTexBtn, new Rect(Vector2.zero, new Vector2(curTexBtn.width, curTexBtn.height)), new Vector2(0.5f, 0.5f));
        }
    }

    void RefreshStock()
    {
        int curGroup = UnlockMobile.GetOfferGroup();

        // Child index matches the group number, so with no offer (group 0) the first child is the
        // one shown.
        for (int i = 0; i < stockGroup.childCount; ++i)
        {
            Transform stocktransform = stockGroup.GetChild(i);
            stocktransform.gameObject.SetActive(curGroup == i);
        }

        if (offserGroupGO)
        {
            offserGroupGO.SetActive(curGroup != 0);
        }

        if (timeOfferText)
        {
            timeOfferText.gameObject.SetActive(curGroup != 0);
            System.TimeSpan offerTime = UnlockMobile.GetOfferTimeSpan();
            timeOfferText.text = string.Format("{0:d2}:{1:d2}:{2:d2}", offerTime.Hours, offerTime.Minutes, offerTime.Seconds);
        }
    }
}
