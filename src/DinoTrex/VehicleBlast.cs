using UnityEngine;
using DinoTrex.AI;

namespace DinoTrex
{
    /// <summary>
    /// A city car that can be shot, crushed or thrown into a blast. The wreck stays until
    /// AICarsHandler takes the car back and reuses it.
    /// </summary>
    public class VehicleBlast : MonoBehaviour
    {
        [Range(0f, 100f)] public float health = 100f;
        public GameObject BlastParticles;

        Rigidbody _rigidbody;
        AICarController _carController;
        bool Blasted;

        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _carController = GetComponent<AICarController>();
            if (BlastParticles) { BlastParticles.SetActive(false); }
        }

        public void CheckVehicleHealth(float damage)
        {
            // The blast happens on the hit that takes health to zero.
            if (health > 0)
            {
                health -= damage;
            }
            if (health <= 0 && !Blasted)
            {
                BlastVehicle(true);
            }
        }

        /// <summary>
        /// Shot cars get an upward kick; crushed or thrown ones (addForce false) keep what the dino
        /// gave them. Counted once as a vehicle.
        /// </summary>
        public void BlastVehicle(bool addForce)
        {
            if (Blasted) { return; }
            Blasted = true;
            if (_carController) { _carController.startMoving = false; }
            if (addForce && _rigidbody)
            {
                _rigidbody.isKinematic = false;
                _rigidbody.AddForceAtPosition(Vector3.up * 10, transform.position, ForceMode.Impulse);
            }
            if (BlastParticles) { BlastParticles.SetActive(true); }

            if (TargetManager.Instance)
            {
                TargetManager.Instance.DeathObject(LevelManager.TargetTypes.Vehicles);
            }
        }

        /// <summary>
        /// Makes a pooled car whole again before it drives on.
        /// </summary>
        public void ResetVehicle()
        {
            Blasted = false;
            health = 100;
            if (BlastParticles) { BlastParticles.SetActive(false); }
            if (_rigidbody) { _rigidbody.velocity = Vector3.zero; }
        }
    }
}
