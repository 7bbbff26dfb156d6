/*
 * On Start, activates only the child whose index equals the selected level's location, and falls
 * back to the first child when the location is too large.
 */
using UnityEngine;

public class LocationSelectChild : MonoBehaviour 
{
    void Start()
    {
        Transform tr = transform;
        int location = LevelManager.inst.locationBySelectLevel;
        if (location >= tr.childCount)
            location = 0;
        for (int i = 0; i < tr.childCount; i++)
        {
            tr.GetChild(i).gameObject.SetActive(i == location);
        }
    }
}
