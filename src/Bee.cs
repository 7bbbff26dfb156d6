/*
 * Holds the field cell a bee sits on, with -1 meaning none.
 */
using UnityEngine;

public class Bee : MonoBehaviour {
    public int itr = -1;
}
