using UnityEngine;
namespace DinoTrex
{
    /// <summary>
    /// Aims and fires the player's gun. FixedUpdate keeps the gun pointed at the camera
    /// controller's aim point while the dino carries a gun. Fire takes a pooled bullet, places it
    /// at the two muzzle points in turn, points it at the raycast hit and hands it the hit data and
    /// damage. The component sits on the same object as PlayerController, and GameManager assigns
    /// its CameraController after spawning the dino.
    /// </summary>
    public class GunController : MonoBehaviour
    {
        public static GunController Instance;
        PlayerController _playerController;
        [HideInInspector]
        public CameraController _cameraController;
        public Transform Gun;
        public ParticleSystem[] MuzzelFlashs;
        AudioSource audioSource;
        Vector3 gunRotation;
        GameObject bullet;
        int count;
        [SerializeField]
        float EnemyDamage = 5f;
        void Awake()
        {
            Instance = this;
            _playerController = GetComponent<PlayerController>();
            audioSource = Gun.GetComponent<AudioSource>();

        }

        void FixedUpdate()
        {
            if (_playerController.WithGun)
                if (_cameraController)
                {
                    Gun.transform.LookAt(_cameraController.GunAimPoint);
                }
        }

        public void Fire(RaycastHit hit)
        {
            // Nothing is fired unless the raycast hit a collider and an object pool exists.
            if (hit.collider != null)
                if (ObjectPooler.Instance)
                {


                    bullet = ObjectPooler.Instance.GetPooledObject("Bullet");
                    if (bullet == null)
                    {
                        // If the pool is empty, the shot is skipped and no sound plays.
                        return;
                    }
                    bullet.SetActive(true);
                    bullet.transform.position = GetMuzzleFlash();
                    // Detached from its parent so the bullet moves on its own, not with the gun.
                    bullet.transform.parent = null;
                    bullet.transform.LookAt(hit.point);
                    Bullet _bullet = bullet.GetComponent<Bullet>();
                    if (_bullet != null)
                    {
                        // Marked as a player bullet carrying EnemyDamage, which defaults to 5.
                        _bullet.PlayerBullet = true;
                        _bullet.EnemyHealthDamagevalue = EnemyDamage;
                        _bullet.Direction = hit.point;
                        _bullet.hitPoint = hit;
                    }

                    audioSource.Play();
                    bullet = null;
                }
        }

        Vector3 GetMuzzleFlash()
        {
            for (int i = 0; i < MuzzelFlashs.Length; i++)
            {
                MuzzelFlashs[i].gameObject.SetActive(false);
            }

            // Alternates between 0 and 1, so MuzzelFlashs needs at least two entries. The first
            // shot uses index 1.
            if (count == 0)
                count = 1;
            else
                count = 0;

            MuzzelFlashs[count].gameObject.SetActive(true);
            return MuzzelFlashs[count].transform.position;
        }
    }
}
