using UnityEngine;
using DinoTrex.AI;

namespace DinoTrex
{
    /// <summary>
    /// Trigger at the dino's jaws. Object holds the first thing that came in reach; PlayerController
    /// crushes, throws or eats it and sets _rigidbody to its Rigidbody.
    /// </summary>
    public class ObjectCrashCollider : MonoBehaviour
    {
        [HideInInspector] public GameObject Object;
        [HideInInspector] public Rigidbody _rigidbody;
        PlayerController _playerController;

        void Awake()
        {
            _playerController = GetComponentInParent<PlayerController>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (Object) { return; }
            Object = InReach(other);
        }

        /// <summary>
        /// Lets the object go when it leaves, unless the dino is busy with it.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (!Object) { return; }
            if (_playerController.DinoEating || _playerController.DinoCrashing || _playerController.DinoThrowing) { return; }
            if (InReach(other) == Object)
            {
                Object = null;
            }
        }

        /// <summary>
        /// People, cars that blast and buildings always; soldiers and jeeps only when the dino may
        /// take them.
        /// </summary>
        GameObject InReach(Collider other)
        {
            Component reach = other.GetComponentInParent<AIController>();
            if (!reach && _playerController.CanEatArmy) { reach = other.GetComponentInParent<Army>(); }
            if (!reach) { reach = other.GetComponentInParent<VehicleBlast>(); }
            if (!reach && _playerController.CanThrowOrCrashJeep) { reach = other.GetComponentInParent<JeepVehicle>(); }
            if (!reach) { reach = other.GetComponentInParent<Buliding>(); }
            return reach ? reach.gameObject : null;
        }
    }
}
