/*
 * Path node for AI cars. A car entering the trigger moves on to this node's target only if this
 * node is its current target. TransformPointInTargetDirection gives a point just past the node
 * along the route.
 */
using UnityEngine;
namespace DinoTrex.AI
{
    public class CarAIWayPoint : MonoBehaviour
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
            if (other.isTrigger)
            {
                return;
            }


            if (other.CompareTag("CityAI"))
            {
                if (other.GetComponent<AICarController>())
                {

                    // Cars that cross this trigger on the way to another node keep their target.
                    if (other.GetComponent<AICarController>().target == transform)
                    {
                        other.GetComponent<AICarController>().target = _targetTransform;
                        other.GetComponent<AICarController>().RotateTowardsTarget();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a point a short distance from this waypoint in the direction of its target.
        /// </summary>
        public Vector3 TransformPointInTargetDirection()
        {
            // For example, a node at (0,0,0) with a target at (10,0,0) gives (5,0,0); the offset
            // is always 5 units.
            Vector3 movingDirection = (_targetTransform.position - transform.position).normalized;

            return transform.position + movingDirection * 5f;
        }
    }
}
