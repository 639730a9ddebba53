/*
 * Enables the menu's level buttons up to GameData.UnlockedLevel when the page starts. When a level
 * is pressed, the level is stored in StaticVariables and the Loading scene is loaded, with
 * DinoSelection queued as the scene to follow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu's level selection: LevelButtons[i] picks level i + 1.
/// </summary>
public class MenuPageHandler : MonoBehaviour
{
    public static MenuPageHandler Instance;

    public Button[] LevelButtons;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        CheckForLevelUnlock();
    }

    public void CheckForLevelUnlock()
    {
        for (int i = 0; i < LevelButtons.Length; i++)
        {
            // Index i stands for level i + 1: with UnlockedLevel 3, buttons 0 to 2 are
            // interactable and button 3 onward are not.
            LevelButtons[i].interactable = (i + 1) <= GameDataHandler.Instance.GameData.UnlockedLevel;
        }
    }

    /// <summary>
    /// Level button handler; level is one-based.
    /// </summary>
    public void OnLevelSelect(int level)
    {
        // Repeats the unlock check, so a call for a locked level does nothing even if its button
        // was left interactable.
        if (level > GameDataHandler.Instance.GameData.UnlockedLevel)
            return;

        StaticVariables.Instance.SelectedLevel = level;
        StaticVariables.NextSceneToLoad = SceneNames.DinoSelection;
        SceneManager.LoadScene(SceneNames.Loading);
    }
}
