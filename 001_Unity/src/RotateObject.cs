using UnityEngine;

/// <summary>
/// Spins the object at a frame-rate independent speed around RotationAxis, in local space by
/// default.
/// </summary>
public class RotateObject : MonoBehaviour {
    public float DegreesPerSecond;
    public Vector3 RotationAxis = Vector3.up;
    // Update is called once per frame
    void Update()
    {
        transform.Rotate(RotationAxis, DegreesPerSecond * Time.deltaTime);
    }
}
