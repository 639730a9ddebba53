using UnityEngine;
using UnityEngine.UI;

namespace DinoTrex
{
/// <summary>
/// The mission texts of the gameplay panel and of the mission page, filled by TargetManager;
/// arrays are indexed by LevelManager.TargetTypes.
/// </summary>
public class MissionPanal : MonoBehaviour
{
    public static MissionPanal Instance;

    [Header("Gameplay Panel")]
    public GameObject MissionTargetText;
    public Text SurviveText;
    public GameObject[] MissionTargets;
    public Text[] MissionTexts;

    [Header("Mission Page")]
    public GameObject MissionPanalOnPage;
    public Text SurviveTextOnPage;
    public GameObject[] MissionTargetsOnPage;
    public Text[] MissionCountTextsOnPage;
    public Text[] MissionTextOnPage;
    public GameObject[] TickMarks;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The mission page's start button: closes the page and starts the level and its timer.
    /// </summary>
    public void StartButtonClick()
    {
        UIHandler.Instance.MissionPage(false);
        GameManager.Instance.isGameStarted = true;
        LevelTimeManager.Instance.StartTimer = true;
    }
}
}
