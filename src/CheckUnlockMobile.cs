/*
 * Shows target only while UnlockMobile.mobileIsFullVersion is false; each instance stays
 * registered with UnlockMobile from Awake until OnDestroy.
 */
using UnityEngine;

public class CheckUnlockMobile : MonoBehaviour
{
    public GameObject target;

    void Awake()
    {
        UnlockMobile.AddCheck(this);
    }

    void OnDestroy()
    {
        UnlockMobile.RemoveCheck(this);
    }

    void Start()
    {
        Refresh();
    }
    
    public void Refresh()
    {
        // A missing target is skipped.
        if (target) target.SetActive(!UnlockMobile.mobileIsFullVersion);
    }
}
