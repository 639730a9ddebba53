/*
 * Drives whole gameplay levels through the shared world harness and checks what the player sees
 * and earns: spawns, mission text, timers, rewards, pages, sounds and scene changes. Each test
 * starts the game online or offline, calls Play with a level number (and optionally a dino or the
 * tutorial), then Start, and moves the clock with Run(seconds) or Frames(count) before asserting.
 * Paired waits such as 2.9 then 0.2 seconds bracket a delay from both sides, so an event that
 * comes early or late fails the test. After Retry or a scene change the singletons are read again,
 * because the reloaded scene brings new instances.
 */
using System.Linq;
using DinoTrex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameplayScene;

/// <summary>A level starts, counts its targets and time, and ends in the complete, resume or fail page.</summary>
public class LevelTests : WorldTest
{
    /// <summary>
    /// Level 4 with GunDino, online. The player must be wired to the camera controller, the gun
    /// controller and HandyCam. The mission canvas must stay up, with CanGamePlayResume false,
    /// until Start is called.
    /// </summary>
    [Fact]
    public void LevelStartSpawnsTheDinoShowsTheMissionAndTheStartButtonStartsTheLevel()
    {
        StartGame(online: true);
        Play(4, GunDino);
        var gm = GameManager.Instance;
        var player = gm.CurrentPlayer;
        Assert.Equal("GunRaptor(Clone)", player.name);
        Assert.Same(player.transform, CameraController.Instance.target);
        Assert.Same(CameraController.Instance, GunController.Instance._cameraController);
        Assert.Same(player._ObjectCrash.transform, HandyCam.Instance.Target);
        Assert.True(gm.WeaponTarget.activeSelf && gm.ShootButton.gameObject.activeSelf && gm.PauseButton.activeSelf);
        Assert.True(Find("Level1") && !Find("Level0"));
        // The mission label and both counters read the level's target of 5 kills, and the page and
        // in-game counters must agree before any kill.
        Assert.Equal("Kill 5 Soliders", Label("PageText2").text);
        Assert.Equal("0/5", Label("PageCount2").text);
        Assert.Equal("0/5", Label("TargetCount2").text);
        Assert.True(Open(UI.MissionTargetCanvas));
        Assert.False(gm.CanGamePlayResume);

        // One second after Start the timer reads 04:59, a five-minute limit minus the elapsed
        // second. Online, the interstitial is already loaded by then.
        Start(1);
        Assert.False(Open(UI.MissionTargetCanvas));
        Assert.True(gm.CanGamePlayResume);
        Assert.Equal("04:59", Label("Timer").text);
        Assert.True(AdmobHandler.Instance.interstitial.IsLoaded());
    }

    /// <summary>
    /// Level 3 has three soldier targets worth 30 points each, so the run scores 3 x 30 = 90, and
    /// the complete page pays out 90 coins.
    /// </summary>
    [Fact]
    public void KillsCountScoreRespawnAndCompleteTheLevel()
    {
        StartGame(online: false);
        int cash = StaticVariables.Instance.GetCoins;
        Play(3); // three soldiers, two at a time
        // 2.9 s then 0.2 s brackets the first spawn at about 3 s: nothing is alive before it, and
        // two soldiers are alive after, each on one of TargetManager's spawn points.
        Run(2.9f);
        Assert.Empty(Alive());
        Run(0.2f);
        var first = Alive();
        Assert.Equal(2, first.Length);
        Assert.All(first, s => Assert.Contains(s.transform.position, TargetManager.Instance.SpawnPoints.Select(p => p.position)));
        Start();

        // After one kill the counter reads 1/3 and the mission text counts down what is left, 3 -
        // 1 = 2.
        first[0].DecreaseHealth(100);
        Assert.Equal("1/3", Label("TargetCount2").text);
        Assert.Equal("Kill 2 Soliders", MissionPanal.Instance.MissionTextOnPage[2].text);
        Assert.Equal(30, StaticVariables.Instance.Score); // a kill's points, none for the set-up
        first[1].DecreaseHealth(100);
        Assert.Empty(Alive());
        // With both soldiers dead, the next pair appears after the same delay of about 3 s.
        Run(3.1f);
        var respawned = Alive();
        Assert.Equal(2, respawned.Length);

        // The third kill reaches the target of 3, so page slot 2 switches to Completed, clears its
        // count and shows its tick.
        respawned[0].DecreaseHealth(100);
        Assert.Equal("3/3", Label("TargetCount2").text);
        Assert.Equal("Completed", MissionPanal.Instance.MissionTextOnPage[2].text);
        Assert.Equal("", MissionPanal.Instance.MissionCountTextsOnPage[2].text);
        Assert.True(MissionPanal.Instance.TickMarks[2].activeSelf);
        respawned[1].DecreaseHealth(100); // after the end: changes nothing
        Assert.Equal(90, StaticVariables.Instance.Score);
        Assert.Equal("3/3", Label("TargetCount2").text);
        // The complete page waits about 2 s after the last kill: it is closed at 1.9 s and open at
        // 2.1 s.
        Run(1.9f);
        Assert.False(Open(UI.LevelCompleteCanvas));
        Run(0.2f);
        Assert.True(Open(UI.LevelCompleteCanvas));
        Assert.Equal("90", Label("RewardText").text);
        Assert.Equal(cash + 90, StaticVariables.Instance.GetCoins);
    }

    /// <summary>
    /// Level 8 has six active children under TargetManager after the first spawn. Killing one
    /// soldier leaves five enemies, and the respawn delay passes without a replacement, so two
    /// soldiers stay alive.
    /// </summary>
    [Fact]
    public void NoRespawnWhileFiveEnemiesAreAlive()
    {
        StartGame(online: false);
        Play(8); // up to three soldiers and three jeeps at once
        Start(3.1f);
        Assert.Equal(6, TargetManager.Instance.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Alive()[0].DecreaseHealth(100);
        Run(3.1f);
        Assert.Equal(2, Alive().Length);
    }

    /// <summary>
    /// Level 12 is a 10 s survival task with no kill panel or target text. Its spawn is three of
    /// the level's own enemies, each a soldier or a jeep.
    /// </summary>
    [Fact]
    public void SurviveTaskSpawnsTheLevelsEnemiesAndCompletesWhenTimeRunsOut()
    {
        StartGame(online: false);
        Play(12);
        Assert.Equal("Survive for 10 Secounds", Label("SurviveText").text);
        Assert.Equal("Survive for 10 Secounds", Label("SurviveTextOnPage").text);
        Assert.False(Find("MissionPanalOnPage") || Find("MissionTargetText"));
        Start(3.1f);
        var enemies = TargetManager.Instance.transform.Cast<Transform>().ToArray();
        Assert.Equal(3, enemies.Length);
        Assert.All(enemies, e => Assert.True(e.GetComponent<Army>() || e.GetComponent<JeepVehicle>()));

        // 3.1 + 6.8 = 9.9 s of play leaves the 10 s timer running. 0.2 s more ends it and opens
        // the complete page, not a fail page.
        Run(6.8f);
        Assert.False(Open(UI.LevelCompleteCanvas));
        Run(0.2f);
        Assert.True(Open(UI.LevelCompleteCanvas));
        Assert.Equal("00:00", Label("Timer").text);

        Run(2); // the level's end stops the enemies: no more shots
        Assert.Empty(Object.FindObjectsOfType<Bullet>());

        Play(20); // a survival level after 16 spawns from the hard set
        Start(3.1f);
        // childCount counts every child, active or not, so exactly three objects exist for the
        // later level.
        Assert.Equal(3, TargetManager.Instance.transform.childCount);
    }

    /// <summary>
    /// Level 5 lasts 10 s. At 9.9 s there is no resume offer; at 10.1 s the resume page opens, the
    /// timer stops and the gameplay canvas hides.
    /// </summary>
    [Fact]
    public void WhenTimeRunsOutAVideoGrantsHalfTheTimeAndClosingTheOfferFailsTheLevel()
    {
        StartGame(online: true);
        Play(5); // ten seconds, in the desert
        var timer = LevelTimeManager.Instance;
        var canvas = UI.GameplayCanvas;
        Start(9.9f);
        Assert.False(Open(UI.ResumePageCanvas));
        Run(0.2f);
        Assert.True(Open(UI.ResumePageCanvas));
        Assert.False(timer.StartTimer || canvas.enabled);

        // The video resumes play with half of the 10 s, so one second later the timer holds about
        // 5 - 1 = 4 s. The range allows for frame steps.
        GameManager.Instance.WatchVideoToResume();
        Frames(5);
        Assert.False(Open(UI.ResumePageCanvas));
        Assert.True(canvas.enabled && GameManager.Instance.CanGamePlayResume);
        Run(1);
        Assert.InRange(timer.TargetTime, 3.8f, 4.1f);

        // 4.1 s more empties the granted time and the offer opens again. Closing it leads to the
        // fail page, its sound, stopped music and a Level_Failed analytics event.
        Run(4.1f);
        Assert.True(Open(UI.ResumePageCanvas));
        GameManager.Instance.CloseResumePage();
        Assert.True(Open(UI.LevelFailCanvas));
        Assert.True(SoundManager.Instance.LevelFail.isPlaying);
        Assert.False(SoundManager.Instance.BGSource.isPlaying);
        Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.name == "Level_Failed");
        Run(1.2f); // the level-failed interstitial shows after its delay
        Assert.True(PluginManager.Instance.lastShown < 0.5f);
        Assert.True(Open(UI.LevelFailCanvas));
        Assert.False(canvas.enabled || Open(UI.ResumePageCanvas));
    }

    /// <summary>
    /// Level 6 has one soldier. One kill earns 30, which becomes the reward, the coin increase and
    /// the best score, and level 6 + 1 = 7 is unlocked.
    /// </summary>
    [Fact]
    public void LevelCompletePaysTheRewardKeepsTheBestScoreUnlocksTheNextLevelAndDoublesByVideo()
    {
        StartGame(online: true);
        int cash = StaticVariables.Instance.GetCoins;
        Play(6); // one soldier
        Start(3.1f);
        Alive()[0].DecreaseHealth(100);
        Run(2.1f);
        Assert.True(Open(UI.LevelCompleteCanvas));
        Assert.True(SoundManager.Instance.LevelComplete.isPlaying);
        Assert.Equal("30", Label("RewardText").text);
        Assert.Equal(cash + 30, StaticVariables.Instance.GetCoins);
        Assert.Equal(30, StaticVariables.Instance.BestScore);
        Assert.Equal(7, GameDataHandler.Instance.GameData.UnlockedLevel);
        Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.name == "Level_Completed");

        // The first DoubleRewardClick pays the 30 again, leaving 30 + 30 = 60 over the starting
        // cash.
        LevelComplete.Instance.DoubleRewardClick();
        Run(2); // the video, and the level-complete interstitial after its delay
        Assert.Equal(cash + 60, StaticVariables.Instance.GetCoins);
        LevelComplete.Instance.DoubleRewardClick(); // once per level
        Run(2);
        Assert.Equal(cash + 60, StaticVariables.Instance.GetCoins);
    }

    /// <summary>
    /// Pause sets timeScale to 0 and hides the gameplay canvas. The pause page still grows to full
    /// scale within about 0.4 s, while TargetTime stays frozen.
    /// </summary>
    [Fact]
    public void PauseSoundRetryHomeAndMoreGamesButtons()
    {
        StartGame(online: true);
        Play(4);
        Start(1);
        var gm = GameManager.Instance;
        var page = UI.PausePageCanvas;
        float left = LevelTimeManager.Instance.TargetTime;
        gm.Pause();
        Assert.Equal(0, Time.timeScale);
        Assert.True(Open(page) && !UI.GameplayCanvas.enabled);
        Run(0.1f);
        Assert.NotEqual(Vector3.one, page.transform.localScale);
        Run(0.3f);
        Assert.Equal(Vector3.one, page.transform.localScale);
        Assert.Equal(left, LevelTimeManager.Instance.TargetTime);
        // UnPause restores timeScale 1 and the canvas, and the timer counts down again from the
        // frozen value.
        gm.UnPause();
        Assert.Equal(1, Time.timeScale);
        Assert.True(!Open(page) && UI.GameplayCanvas.enabled);
        Run(1);
        Assert.True(LevelTimeManager.Instance.TargetTime < left);

        // The sound button flips SoundState, AudioListener.pause and the icon sprite together, so
        // two presses return to the starting state.
        var icon = Find("SoundButton").GetComponent<Image>();
        gm.SoundButton();
        Assert.True(!StaticVariables.SoundState && AudioListener.pause && icon.sprite.name == "SoundOff");
        gm.SoundButton();
        Assert.True(StaticVariables.SoundState && !AudioListener.pause && icon.sprite.name == "SoundOn");

        gm.ShowMoreGames();
        Assert.Equal("market://details?id=com.example.othergame", Application.LastOpenedURL);

        // Retry reloads CityLevels, so a new GameManager replaces gm and the mission page opens
        // again. Home then loads Menu.
        gm.Retry();
        Frames(3);
        Assert.Equal(SceneNames.CityLevels, SceneManager.GetActiveScene().name);
        Assert.True(GameManager.Instance && GameManager.Instance != gm);
        Assert.True(Open(UI.MissionTargetCanvas));
        GameManager.Instance.Home();
        Frames(3);
        Assert.Equal(SceneNames.Menu, SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The tutorial spans two scenes: level 1 in the city teaches walk, throw and crash, and level
    /// 2 in EgyptLevels teaches crash and eat. It ends with level 3 unlocked.
    /// </summary>
    [Fact]
    public void TutorialLeadsThroughThrowCrashAndEatAndUnlocksLevelThree()
    {
        StartGame(online: false);
        Play(1, SmallDino, tutorial: true);
        var gm = GameManager.Instance;
        var help = HelpManager.Instance;
        Assert.False(gm.PauseButton.activeSelf);
        Assert.Equal("Walk to the car", help.HelpText.text);
        Start(0.1f); // the first car is in reach
        Assert.Equal("Throw the car", help.HelpText.text);
        // During the throw step only the throw button shows, with the crash button and joystick
        // hidden. The help arrow moves between the two checks.
        Assert.True(gm.ThrowButton.activeSelf && !gm.CrashButton.activeSelf && !gm.JoyStick.activeSelf);
        var arrow = help.Arrow.localPosition;
        Run(0.3f);
        Assert.True(help.Arrow.gameObject.activeSelf && help.Arrow.localPosition != arrow);
        gm.Throw();
        Run(2.4f);
        Assert.Equal(2, StaticVariables.HelpCount);

        gm.Retry(); // restarts the tutorial
        Frames(3);
        // The old references belong to the unloaded scene, so both managers are fetched again.
        gm = GameManager.Instance;
        help = HelpManager.Instance;
        Assert.Equal("Walk to the car", help.HelpText.text);
        Start(0.1f);
        Assert.Equal("Throw the car", help.HelpText.text);
        gm.Throw();
        Run(2.4f);
        Assert.Equal("Walk to the car", help.HelpText.text);
        Walk(() => gm.CrashButton.activeSelf);
        Assert.Equal("Crash the car", help.HelpText.text);
        // At the crash step the throw button hides, leaving only the crash action.
        Assert.False(gm.ThrowButton.activeSelf);
        gm.Crash();
        Run(3.2f); // 0.65 s to blast it, then level 2 loads 2.5 s later
        Frames(3);

        Assert.Equal(SceneNames.EgyptLevels, SceneManager.GetActiveScene().name);
        gm = GameManager.Instance;
        help = HelpManager.Instance;
        Assert.Equal("Crash a car", help.HelpText.text);
        // HelpCount reaches 3 by 6.8 s, and the human prompt appears 0.2 s later.
        Start(6.8f);
        Assert.Equal(3, StaticVariables.HelpCount);
        Run(0.2f);
        Assert.Equal("Walk to a human", help.HelpText.text);
        Walk(() => gm.EatButton.activeSelf);
        Assert.Equal("Eat him", help.HelpText.text);
        // The eat prompt holds timeScale at 0 until Eat is pressed, which restores it to 1.
        Assert.Equal(0, Time.timeScale);
        gm.Eat();
        Assert.Equal(1, Time.timeScale);
        Run(5.6f); // 3.5 s to eat, then the page 2 s later
        Assert.True(Open(UI.TutorialCompletedCanvas));
        // Finishing the tutorial turns IsHelpAvailable off and sets UnlockedLevel to 3.
        Assert.False(StaticVariables.Instance.IsHelpAvailable);
        Assert.Equal(3, GameDataHandler.Instance.GameData.UnlockedLevel);
    }

    /// <summary>
    /// Level 2 plays the Egypt ambience and desertMusic. The complete sound replaces the music, and
    /// a city level then plays the city ambience with no background music.
    /// </summary>
    [Fact]
    public void TheScenesAmbiencePlaysAndTheLevelCompleteSoundStopsTheDesertMusic()
    {
        StartGame(online: false);
        Play(2); // a human to eat, in the desert
        var sound = SoundManager.Instance;
        Assert.True(Find("EgyptAmbience").GetComponent<AudioSource>().isPlaying && !Find("CityAmbience").GetComponent<AudioSource>().isPlaying);
        Assert.True(sound.BGSource.isPlaying);
        Assert.Equal("desertMusic", sound.BGSource.clip.name);
        Start();
        Walk(() => GameManager.Instance.EatButton.activeSelf);
        GameManager.Instance.Eat();
        Run(5.6f);
        Assert.True(Open(UI.LevelCompleteCanvas));
        Assert.True(sound.LevelComplete.isPlaying && !sound.BGSource.isPlaying);

        Play(4);
        Assert.True(Find("CityAmbience").GetComponent<AudioSource>().isPlaying && !Find("EgyptAmbience").GetComponent<AudioSource>().isPlaying);
        Assert.False(SoundManager.Instance.BGSource.isPlaying);
    }

    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, so a soldier counts as alive while its
    /// AIArmy-tagged object is active.
    /// </summary>
    static Army[] Alive() => GameObject.FindGameObjectsWithTag("AIArmy").Select(g => g.GetComponent<Army>()).ToArray();
}
