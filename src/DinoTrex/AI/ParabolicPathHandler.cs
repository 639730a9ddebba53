/*
 * Trigger relay on a child of an AI car. When it enters the waypoint that the parent
 * AICarController currently targets, it starts that controller's parabola path for that waypoint.
 * Any other waypoint is ignored.
 */
using DinoTrex.AI;
using UnityEngine;

namespace DinoTrex.AI
{
    public class ParabolicPathHandler : MonoBehaviour
    {
        private AICarController carController;

        private void Awake()
        {
            carController = GetComponentInParent<AICarController>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<CarAIWayPoint>() && carController.target == other.transform)
            {
                carController.ActiveParabolaPath(other.GetComponent<CarAIWayPoint>());
            }
        }
    }
}
