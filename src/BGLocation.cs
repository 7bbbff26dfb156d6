/*
 * On Start, sets this object's SpriteRenderer to the Resources sprite "bg_" plus the selected
 * level's location, or to "bg_0" if that sprite is missing.
 */
using UnityEngine;

public class BGLocation : MonoBehaviour 
{
    void Start()
    {
        SpriteRenderer thisImage = GetComponent<SpriteRenderer>();
        int _curLocation = LevelManager.inst.locationBySelectLevel;
        Sprite _spriteBG = Resources.Load<Sprite>("bg_" + _curLocation);
        if (_spriteBG != null)
           thisImage.sprite = _spriteBG;
        else
            thisImage.sprite = Resources.Load<Sprite>("bg_0");
    }
}
