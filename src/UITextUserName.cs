/*
 * Displays the current user name, set at Start and then kept up to date by the user-change event
 * while the component is enabled. The handler is removed on disable, so a disabled label gets no
 * updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextUserName : MonoBehaviour
{
    public Text text;

    void Awake()
    {
        if (text == null)
            text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        UsersController.OnChangeUserEvent += OnChangeUserName;
    }

    private void OnDisable()
    {
        UsersController.OnChangeUserEvent -= OnChangeUserName;
    }

    void Start()
    {
        OnChangeUserName(UsersController.currentUserName);
    }

    void OnChangeUserName(string userName)
    {
        if (text != null)
            text.text = userName;
    }
}
