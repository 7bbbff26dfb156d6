/*
 * Lets the player choose between the local and the server save. The ChoiseVersion coroutine fills
 * in level and time for both, shows the panel, and yields every frame until the panel is hidden.
 * The caller reads isLocal afterwards. Each button hides the panel and sets isLocal before the
 * coroutine checks visible again on a later frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIChoiceVersionData : UIBasePanel
{
    public Text localLevelText;
    public Text localDateText;
    public Text serverLevelText;
    public Text serverDateText;
    [HideInInspector]
    public bool isLocal = true;

    public static UIChoiceVersionData inst { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public IEnumerator ChoiseVersion(GameSave.DataRoot serverData, GameSave.DataRoot localData)
    {
        // The level is shown as cl + 1, so a stored 0 reads "Level: 1".
        localLevelText.text = string.Format("Level: {0}", localData.cl + 1);
        serverLevelText.text = string.Format("Level: {0}", serverData.cl + 1);

        var localTime = System.DateTime.Parse(localData.t);
        var serverTime = System.DateTime.Parse(serverData.t);

        // Day, month and two-digit year, then the time on a 24-hour clock.
        localDateText.text = localTime.ToString("dd.MM.yy - HH:mm");
        serverDateText.text = serverTime.ToString("dd.MM.yy - HH:mm");

        Show();

        while (visible)
        {
            yield return 0;
        }
    }

    public void OnLocalClick()
    {
        Hide();
        isLocal = true;
    }

    public void OnServerClick()
    {
        Hide();
        isLocal = false;
    }
}
