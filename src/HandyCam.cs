using UnityEngine;

/// <summary>
/// A camera that trails a target, run in LateUpdate after the target has moved for the frame.
/// </summary>
public class HandyCam : MonoBehaviour
{
    public static HandyCam Instance;
    public Camera cam;
    public Transform Target;
    public Vector3 CurrentPosition;
    Vector3 lookPosition;
    Quaternion wantedRotation;
    Vector3 FrontPosition;
    Quaternion LookRotation;

    void Awake()
    {
        Instance = this;
        cam = GetComponent<Camera>();
    }

    void LateUpdate()
    {
        if (Target)
        {
            LookRotation = Quaternion.LookRotation(Target.transform.position - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, LookRotation, Time.deltaTime * 5f);
            // Aims at a point 15 units in front of the target plus the CurrentPosition offset.
            // Rotation and position each close 5 * deltaTime of the gap per frame.
            FrontPosition = Target.transform.position + Target.transform.forward * 15;
            transform.position = Vector3.Lerp(transform.position, FrontPosition + CurrentPosition, Time.deltaTime * 5f);
        }
    }
}
