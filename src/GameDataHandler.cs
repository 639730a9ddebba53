using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's saved game. A new GameData is a first start: sound on, dino 1 owned and selected,
/// level 1 unlocked, tutorial on and no daily bonus claimed.
/// </summary>
[System.Serializable]
public class GameData
{
    public int SoundPref = 1;
    public int BestScorePref;
    public int CashPref;
    public int LastSelectedDinosaur = 1;
    // One entry per StaticVariables.DinoPrices entry; 1 means owned.
    public List<int> DinoUnlockSystem = new List<int>() { 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    public int UnlockedLevel = 1;
    public int HelpValue;
    public bool NoadsPurchased;
    public List<string> PurchasedNonConsumableProducts = new List<string>();
    public int WelcomeBonusPopup;
    public string DailyBonusTime = string.Empty;
    public int DailyBonusDayCount;
}

public class GameDataHandler : MonoBehaviour
{
    public static GameDataHandler Instance;

    public GameData GameData;

    string SavePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "GameData.json");
        }
    }

    /// <summary>
    /// Loaded here so GameData is there from the start, online or offline.
    /// </summary>
    void Awake()
    {
        Instance = this;
        NoInternetLoadGameData();
    }

    /// <summary>
    /// Reads the device's saved copy, or starts a new game when there is none.
    /// </summary>
    public void NoInternetLoadGameData()
    {
        if (File.Exists(SavePath))
        {
            GameData = JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
        }
        else
        {
            GameData = new GameData();
        }
    }

    public bool CheckAllDinosUnlocked
    {
        get
        {
            return GameData.DinoUnlockSystem.TrueForAll(unlock => unlock == 1);
        }
    }

    void SaveGameData()
    {
        File.WriteAllText(SavePath, JsonUtility.ToJson(GameData));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveGameData();
        }
    }

    void OnApplicationQuit()
    {
        SaveGameData();
    }
}
