using UnityEngine;
using DinoTrex.Pooling;

namespace DinoTrex.AI
{
    public class AICarController : MonoBehaviour
    {
        [SerializeField] protected internal Transform target; //acts as a waypoint to go to next
        protected internal Vector3 moveDirection = Vector3.zero; //direction of target to move the car
        [SerializeField] protected internal float speed = 40.0f; //speed of the car
        [SerializeField] protected internal float rotateSpeed = 5.0f; //speed of turning
        protected internal Quaternion rotateDirection; //direction to which the car should be rotated
        protected internal bool startMoving; //if the car is supposed to move
        protected internal Vector3[] parabolicPositions; //generated parabolic path
        [SerializeField] protected internal bool brake; //if the car is braking - destroy the car when reached
        private Vector3 rotationTarget; //direction in which car should be turned


        /// <summary>
        /// LookAt is used only to read the yaw; the original rotation is restored right after.
        /// Zeroing x and z keeps turning around the vertical axis. Before the car starts moving it
        /// snaps to face the target; otherwise only rotateDirection is updated.
        /// </summary>
        public void RotateTowardsTarget() //method to calculate direction to rotate the car to face target
        {
            rotateDirection = transform.rotation;
            transform.LookAt(target);
            rotationTarget = transform.localEulerAngles;
            rotationTarget.x = 0;
            rotationTarget.z = 0;
            transform.rotation = rotateDirection;
            rotateDirection = Quaternion.Euler(rotationTarget);

            if (!startMoving) //makes the car directly turn towards target at the line wait state
            {
                transform.rotation = rotateDirection;
            }

            moveDirection = (target.position - transform.position).normalized;
        }


        /// <summary>
        /// Replaces the direct waypoint with a chain of pooled waypoints along the curve. Points
        /// are built back to front so each one can link to the next, already placed point. For
        /// example, with three points, p2 links to TargetTransform, p1 to p2, and p0 to p1, and the
        /// car heads to p0. The path must not be empty, or index 0 throws.
        /// </summary>
        public void ActiveParabolaPath(CarAIWayPoint carAIWayPoint) //method to calculate the parabolic path
        {
            target = carAIWayPoint.TargetTransform;
            Vector3 transformTargetDirection = carAIWayPoint.TransformPointInTargetDirection();
            Vector3 carAIWayPointPosition = carAIWayPoint.transform.position;
            parabolicPositions = GameAIHandler.Instance.FindParabolaPath(transform.position, carAIWayPointPosition, transformTargetDirection);
            GameObject[] dynamicWayPoints = new GameObject[parabolicPositions.Length];

            for (int i = parabolicPositions.Length - 1; i >= 0; i--) //instantiating dynamic waypoints in reverse order of the path coordinate order
            {
                dynamicWayPoints[i] = PoolManager.Instance.InstantiateCarAIWayPoint();
                dynamicWayPoints[i].transform.position = parabolicPositions[i];

                if (i == parabolicPositions.Length - 1) //last element
                {
                    dynamicWayPoints[i].GetComponent<DynamicCarAIWayPoint>().targetTransform = carAIWayPoint.TargetTransform;
                }
                else
                {
                    dynamicWayPoints[i].GetComponent<DynamicCarAIWayPoint>().targetTransform = dynamicWayPoints[i + 1].transform;
                }

                dynamicWayPoints[i].SetActive(true);
            }

            target = dynamicWayPoints[0].transform;
            RotateTowardsTarget();
        }
    }
}
