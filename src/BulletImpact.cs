/*
 * Deactivates its GameObject timeSpan seconds after each activation, so every re-enable restarts
 * the countdown.
 */
using UnityEngine;

public class BulletImpact : MonoBehaviour
{
    public float timeSpan = 1f;

    private void OnEnable()
    {
        Invoke(nameof(DisableThis), timeSpan);
    }

    private void DisableThis()
    {
        gameObject.SetActive(false);
    }
}
