/*
 * Keeps game-wide state in one scene object reached through Instance. Session values (selected
 * level and dino, score) live in fields. Cash, best score, unlocks, sound and help flags are read
 * and written through GameDataHandler.Instance.GameData. Cash changes raise cashUpdate and
 * purchase results raise gamePurchaseUpdate so that UI can refresh. ReturnGamePlayScene maps the
 * selected level to a scene and prefab index.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticVariables : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recent StaticVariables to wake becomes Instance.
    /// </summary>
    public static StaticVariables Instance;

    public delegate void CashUpdate();
    /// <summary>
    /// Raised by AddCash, DeductCash and UpdateCash; listeners must unsubscribe themselves, since
    /// the event is static.
    /// </summary>
    public static event CashUpdate cashUpdate;

    public delegate void GamePurchaseUpdate();
    public static event GamePurchaseUpdate gamePurchaseUpdate;

    /// <summary>
    /// Static, so it keeps its value across scene loads; TargetManager sets it before loading the
    /// Loading scene.
    /// </summary>
    public static string NextSceneToLoad = string.Empty;

    //LevelSelection
    public int LevelPrefabIndex;
    public bool OpenLevelSelection;

    public int SelectedDino = 6;

    public int SelectedLevel = 3;

    /// <summary>
    /// A level's position in its list becomes LevelPrefabIndex; level 16, for example, is index 5
    /// of the city list.
    /// </summary>
    public List<int> CitySceneLevels = new List<int>() { 1,4,7,10,13,16,19,22};
    public List<int> EgyptSceneLevels=new List<int>() { 2, 5, 8,11,14,17,20};
    public List<int> SeaSceneLevels = new List<int>() { 3, 6, 9, 12, 15, 18, 21 };

    /// <summary>
    /// Indexed by dino; the first two cost nothing.
    /// </summary>
    public int[] DinoPrices = new int[] { 0, 0, 10000, 25000, 50000, 75000, 100000, 150000, 200000, 250000 };

    public string[] VideoCount = new string[] { "V1", "V2", "V3", "V4", "V5", "V6", "V7", "V8", "V9", "V10"};
    private int scoreValue;
    public static int HelpCount;

    private void Awake()
    {
        Instance = this;
    }

    public static bool SoundState
    {
        get
        {
            // A SoundPref of 1 means sound is on; any other value reads as off.
            return (GameDataHandler.Instance.GameData.SoundPref == 1) ? true : false;
        }
        set
        {
            GameDataHandler.Instance.GameData.SoundPref = (value) ? 1 : 0;
        }
    }

    /// <summary>
    /// Held only in this field, so unlike BestScore it is not written to GameData.
    /// </summary>
    public int Score
    {
        get
        {
            return scoreValue;
        }
        set
        {
            scoreValue = value;
        }
    }

    public int BestScore
    {
        get
        {
            return GameDataHandler.Instance.GameData.BestScorePref;
        }
        set
        {
            GameDataHandler.Instance.GameData.BestScorePref = value;
        }
    }

    public int GetCoins
    {
        get
        {
            return GameDataHandler.Instance.GameData.CashPref;
        }
    }

    public void AddCash(int cash, bool noNeedOfToast = false)
    {
        GameDataHandler.Instance.GameData.CashPref = GetCoins + cash;

        // Passing true skips the toast but still notifies cash listeners.
        if (!noNeedOfToast)
        {
            CaltaVoLibHandler.Instance.ShowToast(cash + " Cash Added Successfully...!");
        }

        if (cashUpdate != null)
        {
            cashUpdate();
        }
    }

    public void DeductCash(int cash)
    {
        GameDataHandler.Instance.GameData.CashPref = GetCoins - cash;

        if (cashUpdate != null)
        {
            cashUpdate();
        }
    }

    /// <summary>
    /// Lets callers that changed stored cash some other way notify listeners.
    /// </summary>
    public static void UpdateCash()
    {
        if (cashUpdate != null)
        {
            cashUpdate();
        }
    }

    public int LastSelectedDino
    {
        get
        {
            return GameDataHandler.Instance.GameData.LastSelectedDinosaur;
        }
        set
        {
            GameDataHandler.Instance.GameData.LastSelectedDinosaur = value;
        }
    }

    public void UnlockAllDinos()
    {
        for (int i = 0; i < GameDataHandler.Instance.GameData.DinoUnlockSystem.Count; i++)
        {
            GameDataHandler.Instance.GameData.DinoUnlockSystem[i] = 1;
        }
    }

    public void UnlockAllLevels()
    {
        // 22 is the top level; HelpValue 1 also makes IsHelpAvailable false.
        GameDataHandler.Instance.GameData.UnlockedLevel = 22;
        GameDataHandler.Instance.GameData.HelpValue = 1;
    }

    public string ReturnGamePlayScene
    {
        get
        {
            // Lists are checked Egypt, City, Sea; a level in none returns Menu and leaves
            // LevelPrefabIndex unchanged.
            if (EgyptSceneLevels.Contains(SelectedLevel))
            {
                LevelPrefabIndex = EgyptSceneLevels.IndexOf(SelectedLevel);
                return SceneNames.EgyptLevels;
            }
            if (CitySceneLevels.Contains(SelectedLevel))
            {
                LevelPrefabIndex = CitySceneLevels.IndexOf(SelectedLevel);
                return SceneNames.CityLevels;
            }
            if (SeaSceneLevels.Contains(SelectedLevel))
            {
                LevelPrefabIndex = SeaSceneLevels.IndexOf(SelectedLevel);
                return SceneNames.SeaLevels;
            }

            return SceneNames.Menu;
        }
    }

    public bool IsHelpAvailable
    {
        get
        {
            return (GameDataHandler.Instance.GameData.HelpValue == 0) ? true : false;
        }
    }

    public void InAppSuccessEvent(int index)
    {
        // Indices 0 to 5 add cash, 6 turns off ads, 7 unlocks levels, 8 unlocks dinos, and 9 and
        // 10 both unlock everything.
        switch (index)
        {
            case 0:
                AddCash(10000);
                break;
            case 1:
                AddCash(25000);
                break;
            case 2:
                AddCash(50000);
                break;
            case 3:
                AddCash(75000);
                break;
            case 4:
                AddCash(100000);
                break;
            case 5:
                AddCash(250000);
                break;
            case 6:
                if (GameDataHandler.Instance)
                {
                    GameDataHandler.Instance.GameData.NoadsPurchased = true;
                }
                break;
            case 7:
                UnlockAllLevels();
                break;
            case 8:
                UnlockAllDinos();
                break;
            case 9:
                UnlockAllDinos();
                UnlockAllLevels();
                break;
            case 10:
                UnlockAllDinos();
                UnlockAllLevels();
                break;
        }

        // Raised for every index, including ones no case matches.
        if (gamePurchaseUpdate != null)
        {
            gamePurchaseUpdate();
        }
    }


}
