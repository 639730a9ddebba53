using UnityEngine;
using UnityEngine.UI;

namespace DinoTrex
{
/// <summary>
/// Counts the level's time down while the level runs; at zero a survive task completes the level
/// and any other level offers the resume page.
/// </summary>
public class LevelTimeManager : MonoBehaviour
{
    public static LevelTimeManager Instance;

    public Text TimerText;

    [HideInInspector]
    public bool StartTimer;
    /// <summary>
    /// Seconds left.
    /// </summary>
    [HideInInspector]
    public float TargetTime;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (!StartTimer || !GameManager.Instance.CanGamePlayResume)
            return;

        TargetTime -= Time.deltaTime;

        if (TargetTime <= 0)
        {
            TargetTime = 0;
            StartTimer = false;

            if (TargetManager.Instance.IsSurviveTask)
            {
                GameManager.Instance.ShowLevelComplete();
            }
            else
            {
                GameManager.Instance.ShowResumePage();
            }
        }

        // e.g. 75.4 s left reads "01:15".
        TimerText.text = ((int)TargetTime / 60).ToString("00") + ":" + ((int)TargetTime % 60).ToString("00");
    }
}
}
