/*
 * On Start, dresses the girl for the selected level's location by showing one hat and hiding the
 * hair. Levels in exceptionLevels skip all of this and keep the scene setup.
 */
using UnityEngine;

public class GirlHeadLocation : MonoBehaviour 
{
    public GameObject[] hairs;
    public GameObject[] hats;

    public int[] exceptionLevels;

    void Start()
    {
        int l = LevelManager.inst.selectLevel;

        foreach (var i in exceptionLevels)
        {
            if (i == l)
                return;
        }
        
        int _curLocation = LevelManager.inst.locationBySelectLevel;
        // Hats are indexed from location 1, so location 0, or a location with no matching hat,
        // shows all hair and hides all hats.
        if (_curLocation == 0 || _curLocation - 1 >= hats.Length)
        {
            foreach (GameObject e in hairs)
            {
                e.SetActive(true);
            }

            foreach (GameObject hatsObj in hats)
            {
                hatsObj.SetActive(false);
            }
            return;
        }
        // Location 4 keeps the hair visible under its hat.
        if (_curLocation!=4)
        foreach (GameObject h in hairs)
        {
            h.SetActive(false);
        }

        // Shifts to a zero-based hat index, so location 2 enables only hats[1].
        _curLocation--;
        for (int i = 0; i < hats.Length; i++)
		{
		   hats[i].SetActive(_curLocation == i);
        }
    }
}
