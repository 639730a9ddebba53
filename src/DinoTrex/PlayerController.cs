/*
 * Drives the playable dinosaur. Each physics step it reads the vertical axis, moves a
 * CharacterController with its own gravity, and turns the body toward the Euler angles held in
 * _rotation. An ObjectCrashCollider holds whatever object is in reach. FixedUpdate shows the eat,
 * throw or crash buttons for that object. Crush, ThrowObject and Eat each start an animation, make
 * the object's rigidbody kinematic and schedule a delayed Invoke that releases it:
 * ResetCarCrashObject, ThrowObjectWithForce or ResetEat. The DinoCrashing, DinoThrowing and
 * DinoEating flags are raised by the action and cleared only inside its callback. A tutorial
 * counter in StaticVariables.HelpCount is moved forward in fixed steps across these methods, and
 * DecreasePlayerHealth ends the run at zero.
 */
using UnityEngine;
using CnControls;
using UnityEngine.UI;
using DinoTrex.AI;
using UnityEngine.EventSystems;

namespace DinoTrex
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Static handle assigned in Awake; if more than one controller awakes, the last one wins.
        /// </summary>
        public static PlayerController Instance;

        // Components
        private CharacterController controller;
        private Animator _animator;

        // Variables
        public ObjectCrashCollider _ObjectCrash;

        
        /// <summary>
        /// FixedUpdate returns at once while this is unset, so there is no movement, key input or
        /// button handling until it is assigned.
        /// </summary>
        [HideInInspector]public GameManager gameManager;
        /// <summary>
        /// The inspector value becomes the full-health reference in Awake. With 200 set and 50
        /// damage taken, the bar fills 150 / 200 = 0.75.
        /// </summary>
        [Range(10, 300)]public float Health = 100;
        /// <summary>
        /// Awake sets this true when a GunController sits on the same object; nothing here sets it
        /// back to false.
        /// </summary>
        public bool WithGun;
        [HideInInspector] public bool DinoEating;
        [HideInInspector] public bool DinoCrashing;
        [HideInInspector] public bool DinoThrowing;
        [HideInInspector] public bool isDead;
        /// <summary>
        /// The 100 initializer is overwritten in Awake with the starting Health, so the bar is
        /// always relative to the inspector value.
        /// </summary>
        private float defaultHealth = 100;

        [SerializeField] AudioSource DinoAudioSource;
        [SerializeField] AudioClip FootStep;

        /// <summary>
        /// Shared by the spawn roar and the dying sound. Both index it at random, so it needs at
        /// least one clip whenever DinoAudioSource is assigned.
        /// </summary>
        [SerializeField] AudioClip[] IntialDinosRoars;
        [SerializeField] AudioClip DinoIdleSound;
        [SerializeField] AudioClip VehicleThrowing1;
        [SerializeField] AudioClip VehicleThrowing2;
        /// <summary>
        /// Indexed at random in Crush, so it must be non-empty when DinoAudioSource is assigned.
        /// </summary>
        [SerializeField]AudioClip[] DinoCarCrashingSounds;
        [SerializeField] AudioClip DinoEatingSound;

        /// <summary>
        /// Walking multiplier; running doubles it, so full input gives 6 units/s walking and 12
        /// running.
        /// </summary>
        public float speed = 6.0f;
        public float rotateSpeed = 50;
        public float jumpSpeed = 8.0f;
        /// <summary>
        /// Subtracted from vertical velocity every step, even when grounded, so the controller is
        /// always pushed slightly downward.
        /// </summary>
        public float gravity = 20.0f;

        /// <summary>
        /// Kept between steps, so while airborne the last grounded horizontal velocity and the
        /// growing fall speed carry over.
        /// </summary>
        Vector3 moveDirection = Vector3.zero;
        /// <summary>
        /// Target Euler angles. This class only reads them and eases the body toward them in
        /// FixedUpdate.
        /// </summary>
        [HideInInspector]public Vector3 _rotation;
        /// <summary>
        /// Overwritten every FixedUpdate from the LeftShift key.
        /// </summary>
        [HideInInspector]public bool IsRunning;
        float inputY;
        /// <summary>
        /// The object's own AudioSource, used only for footsteps, so steps never cut off the voice
        /// clips on DinoAudioSource.
        /// </summary>
        AudioSource audioSource;

        // Toggle actions
        public bool CanEatArmy;
        public bool CanThrowOrCrashJeep;
        public bool CanShootJeep;
        public bool CanShootTank;
        public bool CanShootDrone;
        

        public bool CanShootHelicopter;

        private void Awake()
        {
            Instance = this;
            controller = GetComponent<CharacterController>();
            _animator = GetComponent<Animator>();

            if (GetComponent<GunController>())
            {
                WithGun = true;
            }
           
            audioSource = GetComponent<AudioSource>();
            // Captured after the serialized Health is applied, so the health bar's denominator is
            // the configured starting health.
            defaultHealth = Health;
            PlayDinoIntialSound();
        }

        public void Crush()
        {
            // Acts only with an object in reach and a living dinosaur; otherwise the call does
            // nothing.
            if (_ObjectCrash && _ObjectCrash.Object && !isDead)
            {
                DinoCrashing = true;
                _animator.SetTrigger("CarCrash");
                // Cached on the collider so ResetCarCrashObject can restore the same body.
                // Kinematic keeps physics from moving it while the crash animation plays.
                _ObjectCrash._rigidbody = _ObjectCrash.Object.GetComponent<Rigidbody>();
                _ObjectCrash._rigidbody.isKinematic = true;
               
                if (_ObjectCrash.Object.GetComponent<JeepVehicle>())
                {
                    jeepVehicle = _ObjectCrash.Object.GetComponent<JeepVehicle>();
                    // The jeep's nav agent is switched off so pathing does not move it during the
                    // animation; ResetCarCrashObject later blasts it and drops the reference.
                    jeepVehicle.navMeshAgent.enabled = false;
                }
                if (DinoAudioSource)
                {
                    // The integer Random.Range excludes its upper bound, so the index runs from 0
                    // to Length - 1.
                    int randomIndex = Random.Range(0, DinoCarCrashingSounds.Length);
                    DinoAudioSource.Stop();
                    DinoAudioSource.clip = DinoCarCrashingSounds[randomIndex];
                    DinoAudioSource.loop = false;
                    DinoAudioSource.Play();
                    // The idle loop resumes once the chosen crash clip has finished.
                    Invoke("PlayDinoIdleLoop", DinoCarCrashingSounds[randomIndex].length);
                }

                // After 0.65 s the object is released and blasted.
                Invoke("ResetCarCrashObject", 0.65f);

                if (StaticVariables.Instance.IsHelpAvailable)
                {
                    HelpManager.Instance.DeactivateHelpProperties();
                }
            }
        }
        /// <summary>
        /// Runs only if the object is still held and the dinosaur is alive; otherwise it returns
        /// without clearing DinoCrashing.
        /// </summary>
        void ResetCarCrashObject()
        {
            if (_ObjectCrash &&  _ObjectCrash.Object && !isDead)
            {
                _ObjectCrash._rigidbody.isKinematic = false;
                if (_ObjectCrash.Object.GetComponent<VehicleBlast>())
                {
                    _ObjectCrash.Object.GetComponent<VehicleBlast>().BlastVehicle(false);
                }
                // Unparenting and clearing Object lets FixedUpdate hide the action buttons on its
                // next step.
                _ObjectCrash.Object.transform.parent = null;
                _ObjectCrash.Object = null;
                if (jeepVehicle)
                {
                    jeepVehicle.BlastVehicle(false);
                    jeepVehicle = null;
                }

                if (StaticVariables.Instance.IsHelpAvailable)
                {
                    if (StaticVariables.HelpCount == 3)
                    {
                       

                        gameManager.JoyStick.SetActive(false);
                    }
                }
                DinoCrashing = false;
            }
            
        }

        void UpdateTimeScale(float Value)
        {
            Time.timeScale = Value;
        }

        /// <summary>
        /// Switches from the main camera to the handy cam and hides the gameplay UI for the throw.
        /// The object is parented to the collider so it follows the dinosaur while the animation
        /// plays.
        /// </summary>
        public void ThrowObject()
        {
           
            if (_ObjectCrash && _ObjectCrash.Object && !isDead)
            {
                DinoThrowing = true;
                CameraController.Instance.Cam.enabled = false;
                gameManager.handyCam.cam.enabled = true;

                gameManager._UIHandler.GamePlayCanvas(false);
                _animator.SetTrigger("ObjectThrow");

                _ObjectCrash.Object.transform.parent = _ObjectCrash.transform;

                _ObjectCrash._rigidbody = _ObjectCrash.Object.GetComponent<Rigidbody>();
                _ObjectCrash._rigidbody.isKinematic = true;

                if (_ObjectCrash.Object.GetComponent<AICarController>())
                {
                    // Stops an AI car from driving while it is held.
                    _ObjectCrash.Object.GetComponent<AICarController>().startMoving = false;
                }
              
                if (_ObjectCrash.Object.GetComponent<JeepVehicle>())
                {
                    jeepVehicle = _ObjectCrash.Object.GetComponent<JeepVehicle>();
                    jeepVehicle.navMeshAgent.enabled = false;
                }

                if (DinoAudioSource)
                {
                    DinoAudioSource.Stop();
                    DinoAudioSource.clip = VehicleThrowing1;
                    DinoAudioSource.loop = false;
                    DinoAudioSource.Play();
                }
                // After 2.25 s, ThrowObjectWithForce launches the object and restores the cameras.
                Invoke("ThrowObjectWithForce", 2.25f);
            }
        }

        /// <summary>
        /// Cameras and UI are restored before the null check, so the view returns even if the
        /// object was lost during the wait; the UI stays hidden once the dinosaur has died.
        /// </summary>
        void ThrowObjectWithForce()
        {
            gameManager.handyCam.cam.enabled = false;
            CameraController.Instance.Cam.enabled = true;
            gameManager._UIHandler.GamePlayCanvas(!isDead);

            if (_ObjectCrash && _ObjectCrash.Object)
            {
                _ObjectCrash._rigidbody.isKinematic = false;
                if (_ObjectCrash.Object.GetComponent<VehicleBlast>())
                {
                    _ObjectCrash.Object.GetComponent<VehicleBlast>().BlastVehicle(false);
                }
                
                // The local pose is set while the object is still parented, so every throw starts
                // from the same spot relative to the collider.
                _ObjectCrash.Object.transform.localPosition = new Vector3(0.37f, 1.19f, -1.39f);
                _ObjectCrash.Object.transform.localRotation = Quaternion.Euler(0, 75.32f, -86.4f);
                // Scaling the impulse by mass gives every object the same change in velocity. An
                // impulse of mass × 50 means 50 units/s along the dinosaur's left (-right),
                // whatever the weight.
                _ObjectCrash._rigidbody.AddForce(-transform.right * _ObjectCrash._rigidbody.mass * 50, ForceMode.Impulse);
                if (jeepVehicle)
                {
                    jeepVehicle.BlastVehicle(false);
                    jeepVehicle = null;
                }

                // Detached only after the impulse, so the now non-kinematic body keeps its
                // velocity in world space.
                _ObjectCrash.Object.transform.parent = null;
                _ObjectCrash.Object = null;

                if (DinoAudioSource)
                {
                    DinoAudioSource.Stop();
                    DinoAudioSource.clip = VehicleThrowing2;
                    DinoAudioSource.loop = false;
                    DinoAudioSource.Play();
                    Invoke("PlayDinoIdleLoop", VehicleThrowing2.length);
                }

                if (StaticVariables.Instance.IsHelpAvailable)
                {
                    // Tutorial step 1, set when the throw button was offered, moves to step 2
                    // through SetHelp after 0.1 s.
                    if (StaticVariables.HelpCount == 1)
                    {
                        Invoke("SetHelp", 0.1f);
                    }
                }
                DinoThrowing = false;
            }
        }

        /// <summary>
        /// Sets tutorial step 2, gives the joystick back and shows help entry 0.
        /// </summary>
        void SetHelp()
        {
            StaticVariables.HelpCount = 2;
            gameManager.JoyStick.SetActive(true);
            HelpManager.Instance.SetHelpArrowAndText(0);
        }

        public void Eat()
        {
            
            if (_ObjectCrash && _ObjectCrash.Object && !isDead)
            {
                DinoEating = true;
                CameraController.Instance.Cam.enabled = false;
                gameManager.handyCam.cam.enabled = true;

                gameManager._UIHandler.GamePlayCanvas(false);
                _animator.SetTrigger("HumanEat");
                _ObjectCrash._rigidbody = _ObjectCrash.Object.GetComponent<Rigidbody>();
                _ObjectCrash._rigidbody.isKinematic = true;
                // All position and rotation axes are frozen on top of kinematic, so the victim
                // cannot drift while parented in the jaws.
                _ObjectCrash._rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX 
                                                      | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                _ObjectCrash.Object.transform.parent = _ObjectCrash.transform;


                if (DinoAudioSource)
                {
                    DinoAudioSource.Stop();
                    DinoAudioSource.clip = DinoEatingSound;
                    DinoAudioSource.loop = false;
                    DinoAudioSource.Play();
                    Invoke("PlayDinoIdleLoop", DinoEatingSound.length);
                }
                // AIController wins over Army, so only one of AIscriptRef and _Army is filled by
                // this call.
                if (_ObjectCrash.Object.GetComponent<AIController>())
                {
                    AIscriptRef = _ObjectCrash.Object.GetComponent<AIController>();
                }
                else if (_ObjectCrash.Object.GetComponent<Army>())
                {
                    _Army = _ObjectCrash.Object.GetComponent<Army>();
                }

                if (AIscriptRef)
                {
                    AIscriptRef.DinoEating = true;
                    AIscriptRef.startMoving = false;
                    if (AIscriptRef.ChangePathObject)
                    {
                        AIscriptRef.ChangePathObject.SetActive(false);
                    }
                    AIscriptRef.Animator.SetTrigger("BeforeDeath");
                    // Both victim kinds get the same local pose. The Army branch waits 4.15 s
                    // before ResetEat, the AIController branch 3.5 s.
                    _ObjectCrash.Object.transform.localPosition = new Vector3(-2, 2.25f, 0.15f);
                    _ObjectCrash.Object.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                    AIscriptRef.PlayScreamingSound();
                    Invoke("ResetEat", 3.5f);
                }
                else if (_Army)
                {
                    _Army.navMeshAgent.enabled = false;
                    _Army.animator.SetTrigger("BeforeDeath");
                    _ObjectCrash.Object.transform.localPosition = new Vector3(-2, 2.25f, 0.15f);
                    _ObjectCrash.Object.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                    Invoke("ResetEat", 4.15f);
                }
            }
        }

        /// <summary>
        /// The cameras and UI come back whatever happened to the victim. Each cleanup branch, and
        /// the clearing of DinoEating, runs only if the object is still held.
        /// </summary>
        public void ResetEat()
        {
            CameraController.Instance.Cam.enabled = true;
            gameManager.handyCam.cam.enabled = false;
            gameManager._UIHandler.GamePlayCanvas(!isDead);
            if (_ObjectCrash.Object && _ObjectCrash.Object.GetComponent<AIController>())
            {
                _ObjectCrash.Object.transform.parent = null;
                _ObjectCrash.Object.GetComponent<AIController>().DestroyThis();
                _ObjectCrash.Object = null;
                // Constraints are relaxed to rotation-only before the reference is dropped.
                _ObjectCrash._rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
                _ObjectCrash._rigidbody = null;
                AIscriptRef = null;
                DinoEating = false;
            }
            if (_Army && _ObjectCrash.Object)
            {
                _ObjectCrash.Object.transform.parent = null;

                _ObjectCrash._rigidbody = null;
              
                _Army.DestroyThis();
                // The Army object is also deactivated after its DestroyThis call.
                _ObjectCrash.Object.SetActive(false);

                _ObjectCrash.Object = null;
               
                _Army = null;
                DinoEating = false;

            }

            if (StaticVariables.Instance.IsHelpAvailable)
            {
                // In tutorial mode the help overlay is hidden after each eat.
                HelpManager.Instance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The trigger fires even with nothing in reach. The building animation runs only when the
        /// held object carries Buliding.
        /// </summary>
        public void CrashBuilding()
        {
            _animator.SetTrigger("BuildingCrash");
            if (_ObjectCrash.Object && _ObjectCrash.Object.GetComponent<Buliding>())
            {
                _ObjectCrash.Object.GetComponent<Buliding>().PlayAnim();
            }
        }
        /// <summary>
        /// Ignored once dead, so death handling runs only once.
        /// </summary>
        public void DecreasePlayerHealth(float damage)
        {
            if (isDead)
            {
                return;
            }
            Health -= damage;
            // Clamps at zero so the fill never goes negative. With 30 health and 45 damage, Health
            // becomes 0, the fill 0, and death follows.
            if(Health < 0)
            {
                Health = 0;
            }
            gameManager.HealthBar.fillAmount = Health /defaultHealth;
            if(Health == 0)
            {
                _animator.SetTrigger("Death");
                isDead = true;
                PlayDinoDyingSound();
                UIHandler.Instance.GamePlayCanvas(false);
                // The level-fail screen is asked for through GameManager after 2 seconds.
                gameManager.Invoke("ShowLevelFail", 2);
            }
        }
        private AIController AIscriptRef;
        private Army _Army;

        JeepVehicle jeepVehicle;
        private void FixedUpdate()
        {
            if (!gameManager)
            {
                return;
            }
            if (_ObjectCrash.Object)
            {
                // Human targets (CityAI or AIArmy tags) offer Eat. In the level 2 tutorial the
                // button appears only at step 4; the step then becomes 5 and time is paused, and
                // since Unity stops calling FixedUpdate at timeScale 0, this branch does not
                // repeat until time resumes.
                if (_ObjectCrash.Object.CompareTag("CityAI") || _ObjectCrash.Object.CompareTag("AIArmy"))
                {
                    if (StaticVariables.Instance.IsHelpAvailable && StaticVariables.Instance.SelectedLevel == 2)
                    {
                        if (StaticVariables.HelpCount == 4)
                        {
                            gameManager.EatButton.SetActive(true);
                            StaticVariables.HelpCount = 5;
                            HelpManager.Instance.SetHelpArrowAndText(5);
                            Time.timeScale = 0;
                        }
                    }
                    else
                    {
                        gameManager.EatButton.SetActive(true);
                    }
                }
                else if (_ObjectCrash.Object && !StaticVariables.Instance.IsHelpAvailable)
                {
                    gameManager.ThrowButton.SetActive(true);
                    gameManager.CrashButton.SetActive(true);
                }
                else if (StaticVariables.Instance.IsHelpAvailable)
                {
                    if(StaticVariables.HelpCount == 0)
                    {
                        StaticVariables.HelpCount = 1;
                        HelpManager.Instance.SetHelpArrowAndText(1);
                        gameManager.ThrowButton.SetActive(true);
                        gameManager.JoyStick.SetActive(false);
                    }
                    else if(StaticVariables.HelpCount == 2 && _ObjectCrash.Object != null)
                    {
                        StaticVariables.HelpCount = 3;
                        HelpManager.Instance.SetHelpArrowAndText(2);
                        gameManager.ThrowButton.SetActive(false);
                        gameManager.CrashButton.SetActive(true);
                        gameManager.JoyStick.SetActive(false);
                    }
                }
            }
            else
            {
                // With nothing in reach, all three action buttons are hidden and the joystick is
                // restored.
                gameManager.EatButton.SetActive(false);
                gameManager.ThrowButton.SetActive(false);
                gameManager.CrashButton.SetActive(false);
                gameManager.JoyStick.SetActive(true);
            }
            if (Input.GetKey(KeyCode.LeftShift))
            {
                IsRunning = true;
            }
            else
            {
                IsRunning = false;
            }


            // Keyboard shortcuts for the four actions. Crush, ThrowObject and Eat still check
            // their own conditions.
            if (Input.GetKeyDown(KeyCode.C))
            {
                Crush();
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                ThrowObject();
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                Eat();
            }
            if (Input.GetKeyDown(KeyCode.B))
            {
                CrashBuilding();
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                Debug.Break();
            }

            inputY = CnInputManager.GetAxis("Vertical");
          
            
            // Input steers only while grounded; in the air the earlier horizontal velocity carries
            // on.
            if (controller.isGrounded)
            {
                moveDirection.x = 0;
                moveDirection.y = 0;
                moveDirection.z = inputY;

               if(IsRunning == false)
                {
                    // Walking feeds inputY × speed / 10 to the animator, so full input with speed
                    // 6 gives 0.6. Running feeds 2 × inputY, which is 2.0.
                    _animator.SetFloat("Vertical", (inputY * speed) / 10f);
                    moveDirection = transform.TransformDirection(moveDirection);
                    moveDirection *= speed;
                }
               else
                {
                    _animator.SetFloat("Vertical", inputY + inputY);
                    moveDirection = transform.TransformDirection(moveDirection);
                    moveDirection *= (speed*2);
                }

                if (CnInputManager.GetButton("Jump"))
                {
                    // A jump is possible only from the ground, since this sits inside the grounded
                    // check.
                    moveDirection.y = jumpSpeed;
                }

            }

            moveDirection.y -= gravity * Time.deltaTime;
            controller.Move(moveDirection * Time.deltaTime);
            // Inside FixedUpdate, deltaTime is the fixed step, so with a 0.02 s step and
            // rotateSpeed 50 the lerp factor is 1.0 and the body snaps to _rotation.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(_rotation), Time.deltaTime * rotateSpeed);
        }


        Rigidbody body;
        /// <summary>
        /// Pushes non-kinematic bodies the controller runs into by adding its velocity to them.
        /// CarObject-tagged bodies get half of it. Held objects are kinematic and are skipped.
        /// </summary>
        private void OnControllerColliderHit(ControllerColliderHit hit)
        {
            if (hit.collider.CompareTag("CarObject"))
            {
                body = hit.collider.attachedRigidbody;

                if (body != null && !body.isKinematic)
                {
                    body.velocity += hit.controller.velocity/2f;
                }
            }
            else
            {
                body = hit.collider.attachedRigidbody;

                if (body != null && !body.isKinematic)
                {
                    body.velocity += hit.controller.velocity;
                }
            }

            
           
           
        }

        /// <summary>
        /// index is ignored. The pitch varies between 1 and 1.25 so repeated steps sound different.
        /// </summary>
        public void DinoStep(int index)
        {
            audioSource.clip = FootStep;
            audioSource.pitch = Random.Range(1f, 1.25f);
            audioSource.Play();
        }


        /// <summary>
        /// Shared by the spawn roar and the dying sound.
        /// </summary>
        int roarIndex;
        public void PlayDinoIntialSound()
        {
            if (DinoAudioSource)
            {
                roarIndex = Random.Range(0, IntialDinosRoars.Length);
                DinoAudioSource.clip = IntialDinosRoars[roarIndex];
                DinoAudioSource.Play();
                // The idle loop starts when the chosen roar ends.
                Invoke("PlayDinoIdleLoop", IntialDinosRoars[roarIndex].length);
            }
        }

        /// <summary>
        /// Needs DinoAudioSource. Every Invoke of this method is made only when it is assigned. Once
        /// dead, a pending call leaves the dying roar playing.
        /// </summary>
        public void PlayDinoIdleLoop()
        {
            if (isDead) { return; }
            DinoAudioSource.clip = DinoIdleSound;
            DinoAudioSource.loop = true;
            DinoAudioSource.Play();
        }

        public void PlayDinoDyingSound()
        {
            if (DinoAudioSource)
            {
                roarIndex = Random.Range(0, IntialDinosRoars.Length);
                DinoAudioSource.clip = IntialDinosRoars[roarIndex];
                // Loop is turned off so the death roar plays once. PlayDinoIdleLoop returns early
                // after death, so a pending call does not replace it.
                DinoAudioSource.loop = false;
                DinoAudioSource.Play();
            }
        }

    }
}
