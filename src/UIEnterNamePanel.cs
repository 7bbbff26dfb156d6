/*
 * Name entry for a new user. On show, it prefills the localized default name and hides the close
 * button when no users exist, so the first user must be created. OK is enabled only for names
 * UsersController accepts. Pressing OK hides the panel, creates the user and hands the name to the
 * user list panel. For the very first user, the tutorial's EnterMap event fires once the hide has
 * completed.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIEnterNamePanel : UIBasePanel
{
    public static UIEnterNamePanel inst { get; private set; }

    public InputField input;
    public Button closeBtn;
    public Button okBtn;

    private bool _canTutorNotify;

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

	public void OnClickBtnOk()
	{
        // Ignores the click while OK is disabled or animatorIsShowing is false.
        if (!okBtn.interactable || !animatorIsShowing) return;

        Hide();
        if (UsersController.CanCreate(input.text))
		{
            UsersController.CreateUser(input.text);
            UIChangeUserPanel.newUserName = input.text;
            // usersCount is read after CreateUser, so 1 means this was the first user.
            if (UsersController.usersCount == 1)
            {
                _canTutorNotify = true;
            }
        }
	}

    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        if (_canTutorNotify)
        {
            _canTutorNotify = false;
            TutorialMan.inst.Notify(TutorialMan.Event.EnterMap);
        }
    }

    public void OnNameChanged(string text)
    {
        okBtn.interactable = UsersController.CanCreate(text);
    }

    protected override void OnShow()
    {
        base.OnShow();

        input.text = LocalizationManager.GetTermTranslation("UserNameDef");

        if (closeBtn) closeBtn.gameObject.SetActive(UsersController.usersCount != 0);

        // Sets the OK button's state for the prefilled default name.
        OnNameChanged(input.text);

        input.Select();
    }
}
