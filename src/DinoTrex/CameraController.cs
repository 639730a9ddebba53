/*
 * Follow camera for the player. FixedUpdate places it behind the target at distance and height and
 * applies drag input to the pitch offset and the player's yaw. It then turns the camera toward a
 * look point. Update auto-fires through the screen centre at tagged targets. It also splits
 * touches between a UI (joystick) finger and one drag finger, whose per-frame delta goes into
 * touchValue. ChangeCameraMode switches between normal and shoot presets for distance, pitch
 * limits and field of view. _playerController and target must be assigned before these updates
 * run.
 */
using UnityEngine;
using DinoTrex;
using UnityEngine.EventSystems;

namespace DinoTrex
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake.
        /// </summary>
        public static CameraController Instance;
        [HideInInspector]
        public Camera Cam;

        [SerializeField]
        private float distance = 3.0f;
        [SerializeField]
        private float height = 1.0f;
        [SerializeField]
        private float damping = 5.0f;
        [SerializeField]
        private bool smoothRotation = true;
        [SerializeField]
        private float rotationDamping = 10.0f;


        public Transform target;
        public Transform GunAimPoint;
        public Vector3 PositionOffset = Vector3.zero;
        [HideInInspector]
        public PlayerController _playerController;
        [SerializeField]
        public Vector3 targetLookAtOffset;
        private enum CameraType { NormalMode, ShootMode }
        private CameraType cameraType;

        private RaycastHit hit;
        /// <summary>
        /// (0.5, 0.5) in viewport space is the screen centre, so every shooting ray passes through
        /// it.
        /// </summary>
        private Vector3 RayVector = Vector3.one * .5f;
        private Vector3 back;
        private Vector3 lookPosition;
        private Quaternion wantedRotation;
        public Vector3 wantedPosition;
        private Quaternion wantedTargetRotation;
        public float FireRate = 5;
        public float MinRot;
        public float MaxRot;
        private Vector3 MousePosition;
        /// <summary>
        /// A value of -1 in either finger id means that no finger is assigned.
        /// </summary>
        private int joyStickTouchFingerId = -1;
        private int dragFingerId = -1;
        private bool isTouch;
        [HideInInspector]
        public Vector2 touchValue;
        public RaycastHit _hit;
        Ray ray;
        private float timer;


        private void Awake()
        {
            Instance = this;
            Cam = GetComponent<Camera>();
        }


        /// <summary>
        /// cameraType starts as NormalMode, so the first call switches to the shoot preset. The
        /// normal preset's distance of 20 applies only after toggling back.
        /// </summary>
        public void ChangeCameraMode()
        {
            if (cameraType == CameraType.NormalMode)
            {
                cameraType = CameraType.ShootMode;
                distance = 2.0f;
                MinRot = 10;
                MaxRot = 14;

                Cam.fieldOfView = 28;
            }
            else if (cameraType == CameraType.ShootMode)
            {

                cameraType = CameraType.NormalMode;

                distance = 20;
                MinRot = 7;
                MaxRot = 18;

                Cam.fieldOfView = 40;
            }
        }

        public void Update()
        {
            if (_playerController.isDead)
                return;

            #region shooting
            if (_playerController && _playerController.WithGun)
            {
                if (_playerController.gameManager.shootType == GameManager.ShootType.AutoShoot)
                {

                    ray = Cam.ViewportPointToRay(RayVector);
                    if (Physics.Raycast(ray, out _hit, Mathf.Infinity))
                    {

                        if (_hit.transform.CompareTag("CityAI") || _hit.transform.CompareTag("Tank") || _hit.transform.CompareTag("Jeep") || _hit.transform.CompareTag("Choper") || _hit.transform.CompareTag("Hover"))
                        {
                            // Time off target is not counted, but the timer is not cleared either.
                            // Aiming for 3 s, looking away and then aiming for 2.1 s more fires
                            // with FireRate 5.
                            timer += Time.deltaTime;

                            if (timer > FireRate)
                            {
                                timer = 0;
                                GunController.Instance.Fire(_hit);
                            }

                        }
                    }

                }
                else if (_playerController.gameManager.shootType == GameManager.ShootType.Manual)
                {

                }
            }
            #endregion shooting


            #region userinput
            if (_playerController && Input.touchCount > 0)
            {
                Touch[] touches = Input.touches;
                for (int i = 0; i < Input.touchCount; i++)
                {

                    // If the drag finger has been taken as the joystick finger, the drag is
                    // released.
                    if (dragFingerId == joyStickTouchFingerId)
                        dragFingerId = -1;

                    // A touch over UI becomes the joystick finger and never drives the camera.
                    if (EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                    {
                        joyStickTouchFingerId = touches[i].fingerId;

                    }
                    else if (joyStickTouchFingerId != touches[i].fingerId)
                    {
                        // Only the first touch that is neither over UI nor the joystick finger
                        // becomes the drag finger.
                        if (dragFingerId == -1)
                        {
                            dragFingerId = touches[i].fingerId;
                            MousePosition = touches[i].position;
                        }

                    }

                    if (touches[i].fingerId == joyStickTouchFingerId)
                    {
                        if (touches[i].phase == TouchPhase.Ended || touches[i].phase == TouchPhase.Canceled)
                        {
                            joyStickTouchFingerId = -1;
                        }

                    }
                    else if (touches[i].fingerId == dragFingerId)
                    {
                        switch (touches[i].phase)
                        {
                            case TouchPhase.Began:
                                MousePosition = touches[i].position;
                                break;
                            case TouchPhase.Moved:
                                // The delta is previous minus current, so dragging from y 300 to
                                // 320 gives touchValue.y = -20. A stationary touch gives zero.
                                touchValue.y = (MousePosition.y - touches[i].position.y);
                                touchValue.x = (MousePosition.x - touches[i].position.x);
                                MousePosition = touches[i].position;
                                break;
                            case TouchPhase.Stationary:
                                touchValue.y = (MousePosition.y - touches[i].position.y);
                                touchValue.x = (MousePosition.x - touches[i].position.x);
                                MousePosition = touches[i].position;
                                break;
                            case TouchPhase.Ended:
                                touchValue.y = 0;
                                touchValue.x = 0;
                                // Lifting or cancelling the drag finger clears the delta and frees
                                // the slot for the next touch.
                                dragFingerId = -1;
                                break;
                            case TouchPhase.Canceled:
                                touchValue.y = 0;
                                touchValue.x = 0;
                                dragFingerId = -1;
                                break;
                        }

                    }


                }
            }
            #endregion userinput
        }

        // Manual shoot button
        public void ManualShootButton()
        {
            ray = Cam.ViewportPointToRay(RayVector);
            // Manual shots reach 150 units, while auto-fire uses unlimited range.
            if (Physics.Raycast(ray, out _hit, 150f))

            {
                GunController.Instance.Fire(_hit);
            }
        }

        private void FixedUpdate()
        {
            #region ChangeCamera
            if (Input.GetKeyDown(KeyCode.Keypad0))
            {
                ChangeCameraMode();
            }
            #endregion ChangeCamera

            #region CameraMovementBehaviour
            // The camera sits distance units behind the target along its local -z. Its height
            // drops by half the pitch offset: height 1 with offset.y 10 gives -4.
            wantedPosition = target.TransformPoint(PositionOffset.x, height - (targetLookAtOffset.y / 2.0f), -distance);
            transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * damping);

            // The delta decays to 10% each physics step, so a stale value fades: -20 becomes -2,
            // then -0.2.
            touchValue.y *= .1f;
            touchValue.x *= .1f;

            if (_playerController.WithGun)
            {
                // The two lines together subtract 1.25 × touchValue.y. A touchValue.y of -2 raises
                // the offset by 2.5 before it is clamped to MinRot..MaxRot.
                targetLookAtOffset.y -= touchValue.y / 4;
                targetLookAtOffset.y -= touchValue.y;
                targetLookAtOffset.y = Mathf.Clamp(targetLookAtOffset.y, MinRot, MaxRot);
            }

            // Horizontal drag turns the player unless help is available on level 1.
            if (!StaticVariables.Instance.IsHelpAvailable || StaticVariables.Instance.SelectedLevel != 1)
            {
                _playerController._rotation.y -= touchValue.x;
            }

            // The look point is the target's local offset converted to world space, so it follows
            // the target's rotation.
            lookPosition = target.TransformPoint(targetLookAtOffset.x, targetLookAtOffset.y, targetLookAtOffset.z);

            if (smoothRotation)
            {
                // Smoothly rotate towards the target point
                wantedRotation = Quaternion.LookRotation(lookPosition - transform.position, target.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
            }
            else
                transform.rotation = Quaternion.LookRotation(lookPosition - transform.position, target.up);

            #endregion CameraMovementBehaviour
        }
    }
}
