/*
 * Path node for pedestrians. When a solid collider tagged CityAI with an AIController enters, the
 * character is sent on to this node's target, unless it is following a detour waypoint.
 */
using UnityEngine;
using UnityEngine.AI;
namespace DinoTrex.AI
{
    public class AIWayPoint : MonoBehaviour
    {
        [SerializeField]
        Transform _targetTransform;

        protected internal bool used;

        public Transform TargetTransform
        {
            get
            {
                return _targetTransform;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Other trigger colliders are ignored, so only a character's solid collider advances
            // it.
            if (other.isTrigger)
            {
                return;
            }


            if (other.CompareTag("CityAI"))
            {
                if (other.GetComponent<AIController>())
                {
                    if (other.GetComponent<AIController>().dynamicWaypoint == null)
                    {
                        other.GetComponent<AIController>().targetTransform = _targetTransform;
                        other.GetComponent<AIController>().RotateTowardsTarget();
                    }
                }
            }
        }
    }
}
