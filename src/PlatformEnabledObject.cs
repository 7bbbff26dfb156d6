/*
 * Outside the Editor, shows the android object only on Android and the iOS object only on iPhone
 * players. In the Editor both keep their scene state, and unassigned objects are skipped.
 */
using UnityEngine;

public class PlatformEnabledObject : MonoBehaviour
{
    public GameObject android;
    public GameObject iOS;

    void Awake()
    {
        if (!Application.isEditor)
        {
            if (android)
            {
                android.SetActive(Application.platform == RuntimePlatform.Android);
            }
            if (iOS)
            {
                iOS.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
            }
        }
    }
}
