/*
 * Each LateUpdate, after Update has moved target, copies target's world position and rotation and
 * its local scale onto this object.
 */
using UnityEngine;

public class CopyStartTransform : MonoBehaviour {

    public Transform target;

    void LateUpdate()
    {
        CopyTransform();
    }

    void CopyTransform()
    {
        transform.position = target.position;
        transform.rotation = target.rotation;
        transform.localScale = target.localScale;
    }
}
