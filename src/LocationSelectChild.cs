using UnityEngine;

public class LocationSelectChild : MonoBehaviour 
{
    void Start()
    {
        Transform tr = transform;
        int i = LevelManager.inst.locationBySelectLevel;
        // A location with no child of its own falls back to the first child. Only the chosen child
        // stays active.
        if (i >= tr.childCount)
            i = 0;
        for (int e = 0; e < tr.childCount; e++)
        {
            tr.GetChild(e).gameObject.SetActive(e == i);
        }
    }
}
