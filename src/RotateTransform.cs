/*
 * Spins the object about its local axes at Speed degrees per second, 20 around y by default.
 */
using UnityEngine;
 
public class RotateTransform : MonoBehaviour
{
    Transform thisTransform;
 
    public Vector3 Speed = new Vector3(0, 20, 0);
 
    void Start()
    {
        thisTransform = transform;
    }
 
    void Update()
    {
        // Scaling by deltaTime keeps the rate independent of frame rate.
        Quaternion deltaRotation = Quaternion.Euler(Speed * Time.deltaTime);
        thisTransform.localRotation *= deltaRotation;
    }
}
