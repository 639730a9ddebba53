/*
 * Drives the wheel colliders each physics step from the brake flag of the AICarController on the
 * same object, then copies each collider's simulated pose onto its visible wheel transform. Each
 * Wheel entry marks whether that collider takes motor torque or brake torque.
 */
using UnityEngine;

[System.Serializable]
public class Wheel
{
    public Transform wheelTransform;
    public WheelCollider wheelCollider;
    public bool motor;
    public bool steering;
    public bool brake;
}
public class AICarHandler : MonoBehaviour
{
    [SerializeField] private Wheel[] wheels;
    [SerializeField] private float maxMotorTorque;
    [SerializeField] private float maxSteerAngle;
    [SerializeField] private float maxBrakeTorque;
    [SerializeField] private float speedControl;
    /// <summary>
    /// Reads the controller's brake field live, so changing it on the controller takes effect on
    /// the next physics step.
    /// </summary>
    private bool isBrake => carController.brake;
    private DinoTrex.AI.AICarController carController;
    private Vector3 wheelPosition;
    private Quaternion wheelRotation;

    //this script mainly controls the wheel behaviour
    void Start()
    {
        carController = GetComponent<DinoTrex.AI.AICarController>();
    }

    void FixedUpdate()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            if (isBrake) //if supposed to brake - wheels halt
            {
                if (wheels[i].brake)
                {
                    wheels[i].wheelCollider.brakeTorque = maxBrakeTorque;
                }
                // Only wheels flagged brake get brake torque, but every wheel has its motor torque
                // cut so none keeps driving while stopping.
                wheels[i].wheelCollider.motorTorque = 0;
            }
            else //move the wheels
            {
                if (wheels[i].motor)
                {
                    // speedControl scales the torque: maxMotorTorque 200 with speedControl 0.5
                    // gives 100 on each motor wheel.
                    wheels[i].wheelCollider.motorTorque = maxMotorTorque * speedControl;
                }
                // brakeTorque stays on the collider until changed, so without this reset a wheel
                // braked earlier would stay braked after isBrake turns false.
                wheels[i].wheelCollider.brakeTorque = 0;
            }

            ApplyLocalPositionToVisuals(wheels[i]);
        }
    }

    private void ApplyLocalPositionToVisuals(Wheel wheel) //physics calculation and changing wheel transform
    {
        // The world pose includes suspension travel and spin; it is written into shared fields
        // that each wheel reuses in turn.
        wheel.wheelCollider.GetWorldPose(out wheelPosition, out wheelRotation);
        wheel.wheelTransform.position = wheelPosition;
        wheel.wheelTransform.rotation = wheelRotation;
    }
}
