using UnityEngine;
using UnityEngine.UI;

namespace DinoTrex
{
/// <summary>
/// Level complete page: the level's score is its cash reward, and a rewarded video doubles it.
/// </summary>
public class LevelComplete : MonoBehaviour
{
    public static LevelComplete Instance;

    public Text RewardText;

    int reward;

    void Awake()
    {
        Instance = this;
    }

    public void OnLevelComplete()
    {
        reward = StaticVariables.Instance.Score;
        RewardText.text = reward.ToString();
        StaticVariables.Instance.AddCash(reward, true);

        if (reward > StaticVariables.Instance.BestScore)
        {
            StaticVariables.Instance.BestScore = reward;
        }

        // 22 is the last level.
        if (StaticVariables.Instance.SelectedLevel + 1 > GameDataHandler.Instance.GameData.UnlockedLevel)
        {
            GameDataHandler.Instance.GameData.UnlockedLevel = Mathf.Min(StaticVariables.Instance.SelectedLevel + 1, 22);
        }
    }

    /// <summary>
    /// The double-reward button.
    /// </summary>
    public void DoubleRewardClick()
    {
        PluginManager.Instance.ShowRewardedVideoAd(0, "DoubleReward");
    }

    /// <summary>
    /// Granted once per completed level.
    /// </summary>
    public void RewardSuccess()
    {
        if (reward > 0)
        {
            StaticVariables.Instance.AddCash(reward, false);
            reward = 0;
        }
    }
}
}
