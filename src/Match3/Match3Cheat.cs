/*
 * Takes the logic from the sibling GameField and destroys itself in Awake. Its LateUpdate mixes
 * the field while M is held.
 */
using UnityEngine;

namespace Match3
{
    public class Match3Cheat : MonoBehaviour
    {
        GameField gf;
        Match3Logic logic;
        Algorithm algorithm;

        void Awake()
        {
            gf = GetComponent<GameField>();
            logic = gf.m3Logic;
            algorithm = gf.algorithm;
            Destroy(this);
        }

        void LateUpdate()
        {
            if (Input.GetKey(KeyCode.M))
            {
                logic.MixField();
            }
        }
    }
}
