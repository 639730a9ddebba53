/*
 * Gives gameplay code one point, Instance, for showing and hiding the gameplay canvas and the
 * result, pause, resume, tutorial and mission pages. Each page method takes a flag, calls Open or
 * Close on the matching PageAnimation, and does nothing when that page is not assigned.
 */
using UnityEngine;

public class UIHandler : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so it is usable only after this object has woken.
    /// </summary>
    public static UIHandler Instance;

    [Header("All UI Canvas")]
    public Canvas GameplayCanvas;
    public PageAnimation LevelCompleteCanvas;
    public PageAnimation LevelFailCanvas;
    public PageAnimation PausePageCanvas, ResumePageCanvas, MissionTargetCanvas;
    public PageAnimation TutorialCompletedCanvas;


    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Toggles Canvas.enabled, which hides rendering without deactivating the canvas's GameObject.
    /// </summary>
    public void GamePlayCanvas(bool _value)
    {
        if (GameplayCanvas)
        {
            GameplayCanvas.enabled = _value;
        }
    }

    /// <summary>
    /// Each page method follows the same pattern: true opens the page, false closes it, and an
    /// unassigned page is skipped without error.
    /// </summary>
    public void LevelCompletePage(bool _value)
    {
        if (LevelCompleteCanvas)
        {
            if (_value)
            {
                LevelCompleteCanvas.Open();
            }
            else
            {
                LevelCompleteCanvas.Close();
            }
        }
    }

    public void ResumePage(bool _value)
    {
        if (ResumePageCanvas)
        {
            if (_value)
            {
                ResumePageCanvas.Open();
            }
            else
            {
                ResumePageCanvas.Close();
            }
        }
    }

    public void LevelFailPage(bool _value)
    {
        if (LevelFailCanvas)
        {
            if (_value)
            {
                LevelFailCanvas.Open();
            }
            else
            {
                LevelFailCanvas.Close();
            }
        }
    }

    public void TutorialComplete(bool _value)
    {
        if(TutorialCompletedCanvas)
        {
            if (_value)
            {
                TutorialCompletedCanvas.Open();
            }
            else
            {
                TutorialCompletedCanvas.Close();
            }
        }
    }

    public void PausePage(bool _value)
    {
        if (PausePageCanvas)
        {
            if (_value)
            {
                // The pause page is the only page opened with the argument true.
                PausePageCanvas.Open(true);
            }
            else
            {
                PausePageCanvas.Close();
            }
        }
    }

    public void MissionPage(bool _value)
    {
        if(MissionTargetCanvas)
        {
            if (_value)
            {
                // Called by TargetManager's survival setup to show the survive message.
                MissionTargetCanvas.Open();
            }
            else
            {
                MissionTargetCanvas.Close();
            }
        }
    }
}
