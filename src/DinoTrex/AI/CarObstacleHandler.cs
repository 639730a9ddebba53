/*
 * Brake sensor for an AI car. It counts solid colliders inside its trigger, ignoring car waypoints
 * and the car itself. While the count is above zero it keeps the parent car's brake on.
 */
using UnityEngine;
namespace DinoTrex.AI
{
    public class CarObstacleHandler : MonoBehaviour
    {
        AICarController m_AICarController;
        int obstacles;

        private void Awake()
        {
            m_AICarController = GetComponentInParent<AICarController>();
        }
        private void OnTriggerEnter(Collider other)
        {
            if (other.isTrigger)
            {
                return;
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("AICarWayPoint"))
            {
                return;
            }

            if (other.gameObject == m_AICarController.gameObject)
            {
                return;
            }

            // Example: two cars enter (count 2) and one leaves (count 1, brake stays on).
            obstacles++;
            m_AICarController.brake = true;
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.isTrigger)
            {
                return;
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("AICarWayPoint"))
            {
                return;
            }

            if (other.gameObject == m_AICarController.gameObject)
            {
                return;
            }
            // The brake is released when the last obstacle inside has left.
            obstacles--;
            m_AICarController.brake = obstacles > 0;
        }

        private void OnDisable()
        {
            // Exit events are missed while the sensor is disabled, so the count starts again from
            // zero.
            obstacles = 0;
        }
    }
}
