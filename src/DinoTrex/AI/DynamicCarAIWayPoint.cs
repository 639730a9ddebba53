/*
 * One-shot redirect for cars. The first AICarController on a solid collider tagged CityAI or
 * CarObject to enter gets this node's target, and the node then deactivates itself.
 */
using UnityEngine;
namespace DinoTrex.AI
{
    public class DynamicCarAIWayPoint : MonoBehaviour
    {
        [SerializeField]
        protected internal Transform targetTransform;
        private void OnTriggerEnter(Collider other)
        {
            if (other.isTrigger)
            {
                return;
            }


            if (other.CompareTag("CityAI") || other.CompareTag("CarObject"))
            {

                if (other.GetComponent<AICarController>())
                {
                    other.GetComponent<AICarController>().target = targetTransform;
                    other.GetComponent<AICarController>().RotateTowardsTarget();
                    gameObject.SetActive(false);
                }

            }
        }
    }
}
