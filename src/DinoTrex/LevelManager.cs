using UnityEngine;

namespace DinoTrex
{
/// <summary>
/// Holds every level's time and targets and sets up the level picked in StaticVariables.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    /// <summary>
    /// A type's number indexes TargetManager.AIVehicles and the mission panel's arrays.
    /// </summary>
    public enum TargetTypes { Humans, Vehicles, Armys, Jeeps, Tanks, Drone, Helicopter, SurvivalTask };

    /// <summary>
    /// This scene's level objects, in the order of LevelPrefabIndex.
    /// </summary>
    public GameObject[] Levels;
    /// <summary>
    /// One entry per level number: LevelDetail[SelectedLevel - 1].
    /// </summary>
    public LevelDetails[] LevelDetail;

    void Awake()
    {
        instance = this;
    }

    public void ActivateLevel(int index)
    {
        for (int i = 0; i < Levels.Length; i++)
        {
            Levels[i].SetActive(i == index);
        }

        StaticVariables.Instance.Score = 0;

        LevelDetails level = LevelDetail[StaticVariables.Instance.SelectedLevel - 1];
        // Set before the targets: the survive task shows this time.
        LevelTimeManager.Instance.TargetTime = level.LevelTime;

        for (int i = 0; i < level.Targets.Length; i++)
        {
            TargetManager.Instance.AddTargetDetails(new TargetDetails(0, 0, level.Targets[i].maxActiveCount, level.Targets[i].targetCount, level.Targets[i].targetType));
        }

        UIHandler.Instance.MissionPage(true);
    }
}

[System.Serializable]
public class LevelDetails
{
    /// <summary>
    /// Seconds.
    /// </summary>
    public float LevelTime;
    public LevelTarget[] Targets;
}

[System.Serializable]
public class LevelTarget
{
    public LevelManager.TargetTypes targetType;
    public int targetCount;
    public int maxActiveCount;
}
}
