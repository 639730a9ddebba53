/*
 * Temporary detour node for a pedestrian. It reacts only to the character that owns it, meaning
 * the one whose dynamicWaypoint is this object. That character gets targetTransform back as its
 * path target, drops the detour, and this node deactivates itself.
 */
using UnityEngine;
namespace DinoTrex.AI
{
    public class DynamicAIWayPoint : MonoBehaviour
    {
        [SerializeField]
        protected internal Transform targetTransform;
        AIController characterParent;
        protected internal bool used;
        private void OnTriggerEnter(Collider other)
        {
            if (other.isTrigger)
            {
                return;
            }


            if (other.CompareTag("CityAI"))
            {
                characterParent = other.GetComponent<AIController>();

                if (!characterParent)
                {
                    // The entering collider may sit on a child of the character, so the parent
                    // chain is searched as well.
                    characterParent = other.GetComponentInParent<AIController>();
                }

                if (!characterParent)
                {
                    return;
                }

                if (characterParent)
                {
                    if (characterParent.dynamicWaypoint)
                    {
                        if (characterParent.dynamicWaypoint == gameObject)
                        {
                            // targetTransform was copied from the character's target when the
                            // detour was created, so this resumes the old route.
                            characterParent.targetTransform = targetTransform;
                            characterParent.RotateTowardsTarget();
                            characterParent.dynamicWaypoint = null;
                            gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
