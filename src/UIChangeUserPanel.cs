/*
 * Player profile picker. It lists the users from UsersController as toggle rows and lets the
 * player create, delete or choose one. On closing, if the chosen user differs from the one whose
 * save is loaded, it resets static map state, reloads the local save and moves to the start comics
 * or the map. _selectUser tracks the highlighted name. The static newUserName passes a freshly
 * created name over from the name entry panel, so that user is preselected when the list is
 * rebuilt. The scroll position is set through a zero-delay Invoke after the rows are refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIChangeUserPanel : UIBasePanel
{
    public Button deleteBtn;
    public Button createBtn;
    public ScrollRect scroll;
    public Transform users;

    private string _selectUser;

    [HideInInspector] public static string newUserName = string.Empty;

    public void OnClickCreatePlayerBtn()
    {
        if (UsersController.CanCreate("N")) UIEnterNamePanel.inst.ShowQueue();
    }

    public void OnClickDeletePlayerBtn()
    {
        UIConfirmPanel panel = PanelManager.GetPanel("DeleteUserConfirmPanel") as UIConfirmPanel;

        // Without a confirmation panel, the deletion happens at once.
        if (panel)
        {
            panel.SetBody(_selectUser);
            panel.ShowConfirm(OnDeleteUserConfirm, null);
        }
        else
        {
            OnDeleteUserConfirm();
        }
    }

    void OnDeleteUserConfirm()
    {
        // Deleting the user whose data is currently loaded resets the save first.
        if (GameSave.GetData("UserName", string.Empty) == _selectUser)
        {
            GameSave.inst.ResetSave();
        }

        UsersController.DeleteUser(_selectUser);

        _selectUser = string.Empty;

        // RefreshUsers selects the current or newly created user again, so delete and OK apply to
        // that user afterwards.
        RefreshUsers();
        ShowSwap();
    }

    public void OnClickCloseBtn()
    {
        Hide();
        // Only a change of user triggers the static reset, the reload and the scene change.
        // Closing with the same user just hides the panel.
        if (GameSave.GetData("UserName", string.Empty) != UsersController.currentUserName)
        {
            MapUI.ResetStatic();
            GameSave.inst.LoadLocal();
            if (GameSave.inst.canShowStartComics) GameController.GotoStartComics();
            else GameController.GotoMap();
        }
    }

    protected override void OnKeyBack()
    {
        OnClickCloseBtn();
    }

    public void OnClickOkBtn()
    {
        UsersController.SelectUser(_selectUser);
        OnClickCloseBtn();
    }

    public void OnSelectUser(string userName)
    {
        _selectUser = userName;
        RefreshBtns();
        Debug.Log("OnSelectUser - " + userName);
    }

    protected override void OnShow()
    {
        base.OnShow();

        _selectUser = string.Empty;
        RefreshUsers();
        RefreshBtns();

        Invoke("SetStartPosScroll", 0.0f);
    }

    private void RefreshBtns()
    {
        deleteBtn.interactable = UsersController.CanDelete(_selectUser);
        createBtn.interactable = UsersController.CanCreate("N");
    }

    private void RefreshUsers()
    {
        List<string> names = UsersController.GetUsersList();

        // Rows are cloned from the first child until there are as many as users. Extra rows are
        // hidden, never destroyed, so the list needs at least one row to start from.
        if (users.childCount < names.Count)
        {
            Transform child = users.GetChild(0);

            int countNew = names.Count - users.childCount;
            for (int i = 0; i < countNew; ++i)
            {
                Transform newT = Instantiate(child);
                newT.SetParent(users, false);
            }
        }

        for (int i = 0; i < users.childCount; ++i)
        {
            UIUserNameItem item = users.GetChild(i).GetComponent<UIUserNameItem>();
            item.gameObject.SetActive(i < names.Count);
            if (i < names.Count)
            {
                item.textName.text = names[i];
                item.toggle.isOn = false;
            }
        }

        // A user just created through the name panel takes priority over the current user. The
        // static is cleared so it is used only once.
        if (!string.IsNullOrEmpty(newUserName))
        {
            _selectUser = newUserName;
            newUserName = string.Empty;
        }
        else
        {
            _selectUser = UsersController.currentUserName;
        }

        // Ticks the first row whose label matches.
        for (int i = 0; i < users.childCount; ++i)
        {
            UIUserNameItem item = users.GetChild(i).GetComponent<UIUserNameItem>();
            if (item.textName.text == _selectUser)
            {
                item.toggle.isOn = item.textName.text == _selectUser;
                break;
            }
        }
    }

    void SetStartPosScroll()
    {
        for (int i = 0; i < users.childCount; ++i)
        {
            UIUserNameItem item = users.GetChild(i).GetComponent<UIUserNameItem>();
            if (item.textName.text == _selectUser)
            {
                // The first three rows stay at the top; later ones scroll, e.g. row 5 of 10 players
                // gives 1 - 6/10 = 0.4 (hidden rows left by a deleted player do not count).
                if (i < 3) scroll.verticalNormalizedPosition = 1f;
                else scroll.verticalNormalizedPosition = 1f - (i+1) / (float)UsersController.usersCount;
                break;
            }
        }
    }
}
