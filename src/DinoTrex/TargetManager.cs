/*
 * Tracks mission targets per type and spawns pooled AI enemies to fill them. Each type is
 * registered once through AddTargetDetails, which spawns the first enemies or, for survival
 * levels, a random mix, and sets up the mission panel. DeathObject updates the counters, asks
 * TargetCalculations to top up live enemies, refreshes the panel and awards score, and ends the
 * level when IsTargetFinished holds. Enemies come from AllAIPrefabs, one pool per AIVehicles
 * prefab, indexed by the numeric TargetTypes value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DinoTrex{

public class TargetManager : MonoBehaviour
{
    /// <summary>
    /// Position in this array must equal the TargetTypes numeric value of the enemy it spawns,
    /// because InstantiateAIPrefabs indexes it by the enum cast to int.
    /// </summary>
    public GameObject[] AIVehicles;
    public Transform[] SpawnPoints;

    private MissionPanal missionPanal;
    GameObject tempEnemyObject;
    /// <summary>
    /// Once set, DeathObject returns at once and pending spawn coroutines stop.
    /// </summary>
    bool isLevelFinished;

    /// <summary>
    /// Set by the survival setup; while true, kills do not refresh the mission panel.
    /// </summary>
    public bool IsSurviveTask;

    public static TargetManager Instance
    {
        get;
        private set;
    }

    // I have to store all gameoobjects like humans,cars,armys in a list for easy of use and less gc.

    List<TargetDetails> allTargets = new List<TargetDetails>();

    /// <summary>
    /// Each type's prefab must exist in AIVehicles.
    /// </summary>
    LevelManager.TargetTypes[] Easy = new LevelManager.TargetTypes[] { LevelManager.TargetTypes.Armys, LevelManager.TargetTypes.Jeeps };
    /// <summary>
    /// Medium is drawn from on survival level 16 and Hard on any survival level above 16.
    /// </summary>
    LevelManager.TargetTypes[] Medium = new LevelManager.TargetTypes[] { LevelManager.TargetTypes.Armys, LevelManager.TargetTypes.Jeeps, LevelManager.TargetTypes.Tanks };
    LevelManager.TargetTypes[] Hard = new LevelManager.TargetTypes[] { LevelManager.TargetTypes.Armys, LevelManager.TargetTypes.Jeeps, LevelManager.TargetTypes.Tanks, LevelManager.TargetTypes.Drone };

    int spawnIndex;

    /// <summary>
    /// Holds one list per AIVehicles entry, each filled lazily by InstantiateAIPrefabs.
    /// </summary>
    public List<List<GameObject>> AllAIPrefabs = new List<List<GameObject>>();
    bool waitForit;
    string TargetTypeName;

    int ActiveCount;

    void Awake()
    {

        Instance = this;

        // Creates exactly one empty pool per prefab, so AllAIPrefabs and AIVehicles share indices.
        for (short i = 0; i < AIVehicles.Length; i++)
        {
            AllAIPrefabs.Add(new List<GameObject>());
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void AddTargetDetails(TargetDetails targetDetails)
    {
        // Only the first registration of a type is kept; any later call with the same type is
        // ignored entirely.
        int index = allTargets.FindIndex(x => x.targetType == targetDetails.targetType);

        if (index < 0)
        {
            allTargets.Add(targetDetails);

            if ((targetDetails.targetType != LevelManager.TargetTypes.Humans) && (targetDetails.targetType != LevelManager.TargetTypes.Vehicles) && (targetDetails.targetType != LevelManager.TargetTypes.SurvivalTask))
            {
                // No need to instanilate for cars
                for (int i = 0; i < targetDetails.maxActiveCount; i++)
                {
                    // Spawns min(maxActiveCount, targetCount) enemies; for example, maxActiveCount
                    // 3 and targetCount 2 gives 2 spawns, each arriving after the default 3-second
                    // delay.
                    if (i < targetDetails.targetCount) { StartCoroutine(InstantiateAIVehicle(targetDetails.targetType)); }
                }

                // collectedCount is normally 0 here, so this only lays out the panel and adds no
                // score.
                UpdateTargetOnMissionPanal(targetDetails);
            }
            else if (targetDetails.targetType == LevelManager.TargetTypes.SurvivalTask)
            {
                // Survival spawns maxActiveCount enemies, each of a type drawn separately from the
                // pool chosen by level; levels below 16 other than 12 spawn none.
                if (StaticVariables.Instance.SelectedLevel == 12)
                {
                    for (int i = 0; i < targetDetails.maxActiveCount; i++)
                    {
                        targetDetails.targetType = Easy[UnityEngine.Random.Range(0, Easy.Length)];
                        StartCoroutine(InstantiateAIVehicle(targetDetails.targetType));
                    }
                }
                else if (StaticVariables.Instance.SelectedLevel == 16)
                {
                    for (int i = 0; i < targetDetails.maxActiveCount; i++)
                    {
                        targetDetails.targetType = Medium[UnityEngine.Random.Range(0, Medium.Length)];
                        StartCoroutine(InstantiateAIVehicle(targetDetails.targetType));
                    }
                }
                else if (StaticVariables.Instance.SelectedLevel > 16)
                {
                    for (int i = 0; i < targetDetails.maxActiveCount; i++)
                    {
                        targetDetails.targetType = Hard[UnityEngine.Random.Range(0, Hard.Length)];
                        StartCoroutine(InstantiateAIVehicle(targetDetails.targetType));
                    }
                }


                // Survival hides the per-type target list and shows a timed "Survive" message
                // built from LevelTimeManager's target time.
                IsSurviveTask = true;
                missionPanal = MissionPanal.Instance;
                missionPanal.MissionTargetText.SetActive(false);
                missionPanal.SurviveText.gameObject.SetActive(true);
                missionPanal.SurviveText.text = "Survive for " + LevelTimeManager.Instance.TargetTime + " Secounds";
                missionPanal.SurviveTextOnPage.gameObject.SetActive(true);
                missionPanal.SurviveTextOnPage.text = "Survive for " + LevelTimeManager.Instance.TargetTime + " Secounds";
                missionPanal.MissionPanalOnPage.SetActive(false);

         
                UIHandler.Instance.MissionPage(true);
            }
            else
            {
                // Humans and Vehicles spawn nothing here and only get their panel row.
                UpdateTargetOnMissionPanal(targetDetails);
            }
        }
    }

    public void ActiveTargetType(LevelManager.TargetTypes targetTypes)
    {
        // Types never registered are ignored.
        int index = allTargets.FindIndex(x => x.targetType == targetTypes);

        if (index >= 0)
        {
            allTargets[index].activeCount++;
        }
    }

    public IEnumerator InstantiateAIVehicle(LevelManager.TargetTypes vehicleType, float delay = 3f)
    {
        yield return new WaitForSeconds(delay);

        if (waitForit) { yield break; }

        if (isLevelFinished) { yield break; }

        // The enum value is used as the pool index, so it must be below AIVehicles.Length.
        tempEnemyObject = InstantiateAIPrefabs((int)vehicleType);
        tempEnemyObject.SetActive(true);
        // SpawnPoints needs at least one entry; the point is chosen uniformly at random for each
        // spawn.
        spawnIndex = UnityEngine.Random.Range(0, SpawnPoints.Length);
        tempEnemyObject.transform.position = SpawnPoints[spawnIndex].position;

        int index = allTargets.FindIndex(x => x.targetType == vehicleType);

        // Only registered types are counted; survival spawns of an unregistered type add no count.
        if (index >= 0)
        {
            allTargets[index].activeCount++;
        }
    }

    public void UpdateTargetOnMissionPanal(TargetDetails targetDetails)
    {
        if (missionPanal == null)
        {
            missionPanal = MissionPanal.Instance;
        }

        // Score is awarded for each kill; the initial setup call has none collected yet.
        if (targetDetails.collectedCount > 0)
        switch (targetDetails.targetType)
        {
            // A Tanks kill adds 100 and a Helicopter kill 200; a SurvivalTask entry adds nothing.
            case LevelManager.TargetTypes.Vehicles: StaticVariables.Instance.Score += 10; break;
            case LevelManager.TargetTypes.Humans: StaticVariables.Instance.Score += 20; break;
            case LevelManager.TargetTypes.Armys: StaticVariables.Instance.Score += 30; break;
            case LevelManager.TargetTypes.Jeeps: StaticVariables.Instance.Score += 50; break;
            case LevelManager.TargetTypes.Tanks: StaticVariables.Instance.Score += 100; break;
            case LevelManager.TargetTypes.Drone: StaticVariables.Instance.Score += 150; break;
            case LevelManager.TargetTypes.Helicopter: StaticVariables.Instance.Score += 200; break;
        }

        // Every MissionPanal array is indexed by the TargetTypes value, so each array needs a slot
        // for every type shown.
        missionPanal.MissionTargets[(int)targetDetails.targetType].SetActive(true);
        missionPanal.MissionTargetsOnPage[(int)targetDetails.targetType].SetActive(true);

        // The "collected/target" counter stops updating once collected exceeds target.
        if (targetDetails.collectedCount <= targetDetails.targetCount)
        {
            missionPanal.MissionTexts[(int)targetDetails.targetType].text = targetDetails.collectedCount + "/" + targetDetails.targetCount;
        }

        if (targetDetails.collectedCount != targetDetails.targetCount)
        {
            missionPanal.MissionCountTextsOnPage[(int)targetDetails.targetType].text = targetDetails.collectedCount + "/" + targetDetails.targetCount;

            switch (targetDetails.targetType)
            {
                case LevelManager.TargetTypes.Humans: TargetTypeName = " Humans"; break;
                case LevelManager.TargetTypes.Vehicles: TargetTypeName = " Vehicles"; break;
                case LevelManager.TargetTypes.Armys: TargetTypeName = " Soliders"; break;
                case LevelManager.TargetTypes.Tanks: TargetTypeName = " Tanks"; break;
                case LevelManager.TargetTypes.Jeeps: TargetTypeName = " Jeeps"; break;
                case LevelManager.TargetTypes.Drone: TargetTypeName = " Drones"; break;
                case LevelManager.TargetTypes.Helicopter: TargetTypeName = " Helicopters"; break;
                case LevelManager.TargetTypes.SurvivalTask: TargetTypeName = "Survive"; break;
            }

            // Drops the trailing "s" for a single target, so " Tanks" becomes " Tank".
            if(targetDetails.targetCount <= 1)
            {
                TargetTypeName = TargetTypeName.Remove(TargetTypeName.Length - 1);
            }

            if (targetDetails.targetType == LevelManager.TargetTypes.Humans || targetDetails.targetType == LevelManager.TargetTypes.Armys){
                // Humans and Armys read "Kill", the rest "Destroy"; for example, 3 Jeeps with 1
                // collected gives "Destroy 2 Jeeps".
                missionPanal.MissionTextOnPage[(int)targetDetails.targetType].text = "Kill " + (targetDetails.targetCount - targetDetails.collectedCount) +""+ TargetTypeName;
            }
            else
            {
                missionPanal.MissionTextOnPage[(int)targetDetails.targetType].text = "Destroy " + (targetDetails.targetCount - targetDetails.collectedCount) +""+ TargetTypeName;
            }

        }
        else
        {
            missionPanal.MissionTextOnPage[(int)targetDetails.targetType].text = "Completed";
            missionPanal.MissionCountTextsOnPage[(int)targetDetails.targetType].text = string.Empty;
            missionPanal.TickMarks[(int)targetDetails.targetType].SetActive(true);
        }
    }

    public void DeathObject(LevelManager.TargetTypes targetType)
    {
        // Kills after the level ends are not counted.
        if (isLevelFinished) { return; }

        int index = allTargets.FindIndex(x => x.targetType == targetType);

        if (index >= 0)
        {
            allTargets[index].activeCount--;
            allTargets[index].collectedCount++;

            // Top-up runs on the updated counts, before the panel refresh.
            TargetCalculations(allTargets[index]);

            if (!IsSurviveTask)
            {
                UpdateTargetOnMissionPanal(allTargets[index]);
            }


            // Completion requires every registered type to reach its target.
            if (IsTargetFinished == true)
            {

                if (StaticVariables.Instance.IsHelpAvailable)
                {
                    // On level 1 with help still available, the next level is set to 2 and loaded
                    // 2.5 seconds later instead of showing a completion page.
                    if (StaticVariables.Instance.SelectedLevel == 1)
                    {
                        StaticVariables.Instance.SelectedLevel = 2;
                        Invoke("LoadHelpLevel", 2.5f);
                    }
                    else
                    {
                        GameManager.Instance.Invoke("ShowTutorialComplete", 2f);
                    }
                }
                else
                {
                    GameManager.Instance.Invoke("ShowLevelComplete", 2f);
                }

                // Set after the completion calls are scheduled, and it also stops the level timer.
                isLevelFinished = true;

                if (LevelTimeManager.Instance)
                {
                    LevelTimeManager.Instance.StartTimer = false;
                }
            }
        }
    }

    private void LoadHelpLevel()
    {
        // ReturnGamePlayScene also sets LevelPrefabIndex for the level being loaded.
        StaticVariables.NextSceneToLoad = StaticVariables.Instance.ReturnGamePlayScene;
        UnityEngine.SceneManagement.SceneManager.LoadScene(SceneNames.Loading);
    }

    public void TargetCalculations(TargetDetails targetDetails)
    {
        // Spawns one more only while kills plus live enemies fall short of the target; for
        // example, target 5 with 2 collected and 2 active gives 4 < 5.
        if ((targetDetails.collectedCount + targetDetails.activeCount) < targetDetails.targetCount && (targetDetails.targetType != LevelManager.TargetTypes.Humans) && (targetDetails.targetType != LevelManager.TargetTypes.Vehicles))
        {
            // Five active pooled enemies across all types is the cap on simultaneous AI.
            if (ActiveAICount() < 5)
            {
                if (targetDetails.activeCount < targetDetails.maxActiveCount)
                {
                    StartCoroutine(InstantiateAIVehicle(targetDetails.targetType));
                }
            }
        }
    }

    public bool IsTargetFinished
    {
        get
        {
            // An empty target list counts as finished.
            for (int i = 0; i < allTargets.Count; i++)
            {
                if (allTargets[i].collectedCount < allTargets[i].targetCount)
                {
                    return false;
                }
            }

            return true;

        }

    }

    int ActiveAICount()
    {
        ActiveCount = 0;

        // Counts every pooled object that is active in the hierarchy, whatever its type.
        for (int i = 0; i < AIVehicles.Length; i++)
        {
            for(int x=0;x < AllAIPrefabs[i].Count; x++)
            {
                if (AllAIPrefabs[i][x].activeInHierarchy)
                {
                    ActiveCount++;
                }

                Debug.Log("AI Count "+ ActiveCount);
            }
        }

        return ActiveCount;
    }

    public GameObject InstantiateAIPrefabs(int index)
    {
        for (int i = 0; i < AllAIPrefabs[index].Count; i++)
        {
            // An inactive pooled object is reused before anything new is created.
            if (!AllAIPrefabs[index][i].activeInHierarchy)
            {
                return AllAIPrefabs[index][i];
            }
        }

        // to create one if object is not available 
        GameObject _go = Instantiate(AIVehicles[index]);
        // The new object is parented under this manager, added to its pool and returned inactive;
        // InstantiateAIVehicle activates and places it.
        _go.transform.SetParent(this.transform);
        AllAIPrefabs[index].Add(_go);
        _go.SetActive(false);
        return _go;
    }
}

/// <summary>
/// Per-type counters: collectedCount counts kills, activeCount live enemies, maxActiveCount the cap
/// on simultaneous ones, and targetCount the goal.
/// </summary>
[System.Serializable]
public class TargetDetails
{
    public int collectedCount, activeCount;
    public LevelManager.TargetTypes targetType;
    public int maxActiveCount;
    public int targetCount;

    public TargetDetails(int collectedCount, int activeCount, int maxActiveCount, int targetCount, LevelManager.TargetTypes targetType)
    {
        this.collectedCount = collectedCount;
        this.activeCount = activeCount;
        this.maxActiveCount = maxActiveCount;
        this.targetCount = targetCount;
        this.targetType = targetType;
    }
}
}
