/*
 * Runs one gameplay session. Start spawns the selected dino prefab, wires it into the camera
 * controller, the gun controller and HandyCam, activates the level and hides the contextual action
 * buttons. UI buttons then send Eat, Crash, Throw and Shoot to the current PlayerController. The
 * pauseGame, isGameStarted and isGameFinished flags combine into CanGamePlayResume. The end,
 * resume and pause pages flip these flags while swapping canvases through UIHandler and changing
 * scenes through the loading scene. Pause sets Time.timeScale to 0, so Retry and Home set it back
 * to 1 before leaving.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DinoTrex
{
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public enum ShootType { AutoShoot, Manual };
    /// <summary>
    /// ShootButtonClick fires only in Manual mode.
    /// </summary>
    public ShootType shootType = ShootType.Manual;

    public GameObject[] Dinos;
    [HideInInspector]
    public bool pauseGame;
    [HideInInspector]
    public bool isGameStarted;
    [HideInInspector]
    public bool isGameFinished;

    public HandyCam handyCam;
    public UIHandler _UIHandler;

    [Header("Player Control Buttons")]
    public GameObject CrashButton;
    public GameObject EatButton;
    public GameObject ThrowButton;
    public GameObject WeaponTarget;
    public GameObject JoyStick;
    public GameObject PauseButton;
    public Button ShootButton;
    public Image HealthBar;

    public PlayerController CurrentPlayer;

    [SerializeField]
    Image SoundImage;
    [SerializeField]
    Sprite SoundOnImage, SoundOffImage;


    /// <summary>
    /// True only while the game is started, not paused and not finished. After ShowLevelFail sets
    /// isGameFinished it stays false.
    /// </summary>
    public bool CanGamePlayResume
    {
        get
        {
            return (!pauseGame && isGameStarted && !isGameFinished);
        }
    }

    #region UNITY CALLS
    void Awake()
    {
        Instance = this;
        // Applied in Awake, so the listener state and icon match the saved setting before the
        // first frame.
        InitialSoundCheck();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        ActivatePlayerDino();
        DeactivateButtons();
        PluginManager.Instance.RequestInterstitial(0);
    }
    #endregion

    void DeactivateButtons()
    {
        CrashButton.SetActive(false);
        ThrowButton.SetActive(false);
        EatButton.SetActive(false);

        // In help mode the pause button is hidden as well, if one is assigned.
        if (StaticVariables.Instance.IsHelpAvailable && PauseButton)
            PauseButton.SetActive(false);
    }
    public void ActivatePlayerDino()
    {
        GameObject _player;
        // SelectedDino is 1-based, so dino 1 spawns Dinos[0].
        _player = Instantiate(Dinos[StaticVariables.Instance.SelectedDino - 1]);
        CameraController.Instance.target = _player.transform;
        CameraController.Instance._playerController = _player.GetComponent<PlayerController>();

        // Instantiate runs Awake on an active spawned object, so a GunController on the new dino
        // has already set Instance before this check.
        if (GunController.Instance)
        {
            GunController.Instance._cameraController = CameraController.Instance;
        }

        CurrentPlayer = _player.GetComponent<PlayerController>();
        CurrentPlayer.gameManager = this;
        // HandyCam follows the player's crash object rather than the player's root.
        handyCam.Target = CurrentPlayer._ObjectCrash.transform;

        if (CurrentPlayer.WithGun)
        {
            WeaponTarget.SetActive(true);
        }
        else
        {
            WeaponTarget.SetActive(false);
        }

        LevelManager.instance.ActivateLevel(StaticVariables.Instance.LevelPrefabIndex);

        CheckShootType();

    }

    public void Eat()
    {
        // Repeat presses are ignored while an eat is still running. Crash and Throw guard the same
        // way.
        if (CurrentPlayer.DinoEating)
            return;
        // help arrow is ative and  at SECOND LEVEL
        if (StaticVariables.Instance.IsHelpAvailable && StaticVariables.HelpCount == 5)
        {
            // Tutorial step 5 ends by restoring normal time and moving on to step 6.
            Time.timeScale = 1f;
            StaticVariables.HelpCount = 6;
        }
        CurrentPlayer.Eat();
    }


    public void Crash()
    {
        if (CurrentPlayer.DinoCrashing)
            return;
        CurrentPlayer.Crush();
    }

    public void Throw()
    {
        if (CurrentPlayer.DinoThrowing)
            return;
        CurrentPlayer.ThrowObject();
    }

    public void ShootButtonClick()
    {
        // Shots go through CameraController, and only in Manual mode for a dino with a gun.
        if (CameraController.Instance)
            if (shootType == ShootType.Manual)
                if (CurrentPlayer.WithGun)
                {
                    CameraController.Instance.ManualShootButton();
                }
    }

    void CheckShootType()
    {
        switch (shootType)
        {
            case ShootType.AutoShoot:
                // In either mode, a dino without a gun gets its shoot button hidden. Nothing here
                // shows the button again.
                if (!(CurrentPlayer.WithGun))
                {
                    ShootButton.gameObject.SetActive(false);
                }
                break;
            default:
                if (!(CurrentPlayer.WithGun))
                {
                    ShootButton.gameObject.SetActive(false);
                }
                break;
        }
    }

    public void ShowLevelComplete()
    {
        // Marking the game finished makes CanGamePlayResume false.
        isGameFinished = true;
        _UIHandler.GamePlayCanvas(false);
        _UIHandler.LevelCompletePage(true);

        LevelComplete.Instance.OnLevelComplete();
        SoundManager.Instance.PlayLevelCompleteSound();
        PluginManager.Instance.ShowLevelComplete();
    }

    public void ShowLevelFail()
    {
        isGameFinished = true;
        _UIHandler.GamePlayCanvas(false);
        _UIHandler.LevelFailPage(true);
        SoundManager.Instance.PlayLevelFailSound();
        PluginManager.Instance.ShowLevelFail();
    }

    public void ShowTutorialComplete()
    {
        isGameFinished = true;
        _UIHandler.GamePlayCanvas(false);
        _UIHandler.TutorialComplete(true);

        // Finishing level 2 in help mode records the help as done and unlocks level 3.
        if (StaticVariables.Instance.SelectedLevel == 2 && StaticVariables.Instance.IsHelpAvailable)
        {
            GameDataHandler.Instance.GameData.HelpValue = 1;
            GameDataHandler.Instance.GameData.UnlockedLevel = 3;
        }
        GooglePlayGamesHandler.Instance.ReportProgress("YOUR_ACHIEVEMENT_ID_TUTORIAL", 100f);
        SoundManager.Instance.PlayLevelCompleteSound();
        PluginManager.Instance.ShowLevelComplete();
    }

    public void ShowResumePage()
    {
        _UIHandler.GamePlayCanvas(false);
        _UIHandler.ResumePage(true);
        pauseGame = true;
        // Stops the level timer while the player chooses between a rewarded video and giving up.
        LevelTimeManager.Instance.StartTimer = false;
    }

    public void WatchVideoToResume()
    {
        PluginManager.Instance.ShowRewardedVideoAd(0, "Resume");
    }

    public void OnResumeSuccess()
    {
        pauseGame = false;
        // A resumed run gets half the level's configured time, e.g. 120 becomes 60.
        LevelTimeManager.Instance.TargetTime = LevelManager.instance.LevelDetail[StaticVariables.Instance.SelectedLevel - 1].LevelTime / 2;
        LevelTimeManager.Instance.StartTimer = true;
        _UIHandler.GamePlayCanvas(true);
        _UIHandler.ResumePage(false);
    }

    public void CloseResumePage()
    {
        _UIHandler.ResumePage(false);
        // Declining the resume offer ends the level as failed.
        ShowLevelFail();
    }

    public void Pause()
    {
        _UIHandler.PausePage(true);
        _UIHandler.GamePlayCanvas(false);
        pauseGame = true;
        // A timeScale of 0 stops physics and scaled timing. UnPause sets it back to 1.
        Time.timeScale = 0f;

    }

    public void UnPause()
    {
        Time.timeScale = 1;
        pauseGame = false;
        _UIHandler.PausePage(false);
        _UIHandler.GamePlayCanvas(true);
    }


    void InitialSoundCheck()
    {
        if (StaticVariables.SoundState)
        {
            AudioListener.pause = false;
            SoundImage.sprite = SoundOnImage;
        }
        else
        {
            SoundImage.sprite = SoundOffImage;
            AudioListener.pause = true;
        }
    }

    public void SoundButton()
    {
        // The saved state, the global audio pause and the icon are toggled together so they never
        // disagree.
        if (StaticVariables.SoundState)
        {
            StaticVariables.SoundState = false;
            AudioListener.pause = true;
            SoundImage.sprite = SoundOffImage;
        }
        else
        {
            StaticVariables.SoundState = true;
            SoundImage.sprite = SoundOnImage;
            AudioListener.pause = false;
        }

    }

    public void Retry()
    {
        // Leaving from the pause page would otherwise carry a frozen timeScale into the next
        // scene.
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }
        if (StaticVariables.Instance.SelectedLevel == 1 && StaticVariables.Instance.IsHelpAvailable)
        {
            // Retrying level 1 in help mode restarts the tutorial from step 0.
            StaticVariables.HelpCount = 0;
        }

        // Reloads the current scene by name, going through the loading scene.
        StaticVariables.NextSceneToLoad = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(SceneNames.Loading);
    }

    public void Home()
    {
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }
        StaticVariables.NextSceneToLoad = SceneNames.Menu;
        SceneManager.LoadScene(SceneNames.Loading);
    }

    public void ShowMoreGames()
    {
        PluginManager.Instance.MoreGames();
    }

    public void TutorialCompleteButtonClick()
    {
        StaticVariables.NextSceneToLoad = SceneNames.Menu;
        SceneManager.LoadScene(SceneNames.Loading);
    }

    public void PlayButtonSound()
    {
        if (SoundManager.Instance)
            SoundManager.Instance.PlayButtonSound();
    }
}
}
