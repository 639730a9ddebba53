/*
 * Pooled projectile that moves toward its Direction point and acts once it is within one unit of
 * it. A bullet with PlayerBullet false damages only a hit tagged "Player". A player bullet picks a
 * damage handler by the hit's tag, then also damages any VehicleBlast or AIController on the hit
 * transform. In both cases it then spawns a pooled impact and deactivates itself. OnDisable
 * restores the shooter flag and the player damage, so the next shooter starts from the defaults.
 */
using UnityEngine;

namespace DinoTrex
{
    public class Bullet : MonoBehaviour
    {
        public float Speed = 10f;
        [HideInInspector]
        public Vector3 Direction;
        [HideInInspector]
        public RaycastHit hitPoint;
        [HideInInspector]
        public float PlayerHealthDamagevalue = 10f;
        [HideInInspector]
        public float EnemyHealthDamagevalue = 5f;
        [HideInInspector]
        public bool PlayerBullet;
        private GameObject impact;
        private void OnEnable()
        {

        }

        private void OnDisable()
        {
            PlayerBullet = false;
            PlayerHealthDamagevalue = 10f;
        }

        private void Update()
        {
            // MoveTowards never overshoots. At Speed 10, a target 25 units away is reached after
            // 2.5 seconds.
            transform.position = Vector3.MoveTowards(transform.position, Direction, Speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, Direction) < 1.0f)
            {
                if (hitPoint.transform != null)
                {
                    if (!PlayerBullet)
                    {
                        if (hitPoint.transform.CompareTag("Player"))
                        {
                            PlayerController.Instance.DecreasePlayerHealth(PlayerHealthDamagevalue);
                        }
                    }
                    else
                    {
                        if (hitPoint.transform.CompareTag("Tank"))
                        {
                            hitPoint.transform.GetComponent<TankVehicle>().CheckVehicleHealth(EnemyHealthDamagevalue);
                        }
                        else if (hitPoint.transform.CompareTag("Jeep"))
                        {
                            hitPoint.transform.GetComponent<JeepVehicle>().CheckVehicleHealth(EnemyHealthDamagevalue);
                        }
                        else if (hitPoint.transform.CompareTag("Choper"))
                        {
                            hitPoint.transform.GetComponent<Choper>().CheckVehicleHealth(EnemyHealthDamagevalue);
                        }
                        else if (hitPoint.transform.CompareTag("Hover"))
                        {
                            // Hover and AIArmy handlers are looked up on the parent, so the struck
                            // collider can be on a child object.
                            hitPoint.transform.GetComponentInParent<HoverHelicopter>().CheckVehicleHealth(EnemyHealthDamagevalue);
                        }
                        else if (hitPoint.transform.CompareTag("AIArmy"))
                        {
                            hitPoint.transform.GetComponentInParent<Army>().DecreaseHealth(EnemyHealthDamagevalue);


                        }

                        // These checks run after the tag chain and do not depend on it, so one hit
                        // can trigger two handlers.
                        if (hitPoint.transform.GetComponent<VehicleBlast>())
                        {
                            hitPoint.transform.GetComponent<VehicleBlast>().CheckVehicleHealth(EnemyHealthDamagevalue);

                        }
                        if (hitPoint.transform.GetComponent<DinoTrex.AI.AIController>())
                        {
                            // AIController damage is decided by the hit collider's tag, not by the
                            // bullet's damage value.
                            hitPoint.transform.GetComponent<DinoTrex.AI.AIController>().DecreaseHealth(hitPoint.collider.tag);
                        }
                    }

                }
                impact = ObjectPooler.Instance.GetPooledObject("BulletImpact");
                if (impact != null)
                {
                    // The impact is positioned before activation, so its disable timer starts at
                    // the arrival point.
                    impact.transform.position = transform.position;
                    impact.SetActive(true);
                }

                gameObject.SetActive(false);
            }
        }
    }
}
