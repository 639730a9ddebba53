/*
 * Obstacle sensor on a pedestrian. When a solid collider that is neither a human nor a human
 * waypoint enters, the character stops and tests each vector in GameAIHandler.Directions for a
 * free way. The first direction with nothing within 4 units gets a detour waypoint 4 units out. If
 * every direction is blocked, the character stays stopped.
 */
using UnityEngine;
namespace DinoTrex.AI
{
    public class ChangePath : MonoBehaviour
    {
        AIController m_AIController;
        int layerMask;

        private void Awake()
        {
            m_AIController = GetComponentInParent<AIController>();
        }

        private void Start()
        {
            // Mask of every layer except AIHuman and AIHumanWaypoint, so the probes ignore other
            // people and path nodes.
            layerMask = (1 << LayerMask.NameToLayer("AIHuman")) | (1 << LayerMask.NameToLayer("AIHumanWaypoint"));
            layerMask = ~layerMask;
        }
        private void OnTriggerEnter(Collider other)
        {
            if (other.isTrigger)
            {
                return;
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("AIHumanWaypoint"))
            {
                return;
            }
            if (other.gameObject.layer == LayerMask.NameToLayer("AIHuman"))
            {
                return;
            }

            m_AIController.StopMoving();

            RaycastHit hit;
            for (int i = 0; i < GameAIHandler.Instance.Directions.Length; i++)
            {
                // Rays start 0.2 units above the character's position and use directions in this
                // sensor's local space.
                if (!Physics.Raycast(m_AIController.transform.position + (Vector3.up * 0.2f), transform.TransformDirection(GameAIHandler.Instance.Directions[i]), out hit, 4f, layerMask))
                {
                    m_AIController.InstantiatePathChanger(m_AIController.transform.position + (transform.TransformDirection(GameAIHandler.Instance.Directions[i]) * 4f));
                    break;
                }
            }

        }
    }
}
