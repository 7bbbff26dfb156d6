/*
 * On Start, tints this object's SpriteRenderer with colors[location] for the selected level. A
 * location beyond the array, or a missing renderer, leaves the sprite unchanged.
 */
using UnityEngine;

public class LocationSpriteColor : MonoBehaviour
{
    [SerializeField]
    Color[] colors;

    void Start()
    {
        int location = LevelManager.inst.locationBySelectLevel;
        if (location < colors.Length)
        {
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite)
            {
                sprite.color = colors[location];
            }
        }
    }
}
