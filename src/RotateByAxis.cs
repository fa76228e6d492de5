/*
 * Each frame, copies the chosen Euler axes from a target transform and keeps this object's own
 * angles on the unchecked axes. It can also snap the object's position to the target's.
 */
using UnityEngine;

public class RotateByAxis : MonoBehaviour
{
    [SerializeField]
    private Transform targetTransform;
    [SerializeField]
    private bool x, y, z, setPosition;

    void Update()
    {
        // With only y checked, a target at (10,90,0) and an own rotation of (0,0,5) give (0,90,5).
        Vector3 tempVector = new Vector3(x ? targetTransform.eulerAngles.x : transform.eulerAngles.x
                                    , y ? targetTransform.eulerAngles.y : transform.eulerAngles.y
                                    , z ? targetTransform.eulerAngles.z : transform.eulerAngles.z);
        transform.rotation = Quaternion.Euler(tempVector);
        if (setPosition)
            transform.position = targetTransform.position;
    }
}
