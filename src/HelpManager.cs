/*
 * Tutorial hints. HelpProperties holds one step's text and arrow path, and HelpManager shows the
 * step matching StaticVariables.HelpCount. Level 2 starts at step 3 and moves to step 4 after
 * seven seconds.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class HelpProperties
{
    public string HelpText;
    public Vector3 IntialArrowPosition;
    public Vector3 EndingArrowPosition;
    public float ArrowRotation;
    public bool IsArrowRequired = true;
}
public class HelpManager : MonoBehaviour
{
    public static HelpManager Instance;
    public Transform Arrow;
    public Text HelpText;
    public HelpProperties[] helpProperties;

    void Awake()
    {
        // Without help mode, the hint object is switched off.
        if (!StaticVariables.Instance.IsHelpAvailable)
            gameObject.SetActive(false);

        Instance = this;

        if (StaticVariables.Instance.SelectedLevel == 2 && StaticVariables.Instance.IsHelpAvailable)
        {
            StaticVariables.HelpCount = 3;
        }

        if (StaticVariables.HelpCount == 0)
        {
            SetHelpArrowAndText(0);
        }
        else if (StaticVariables.HelpCount == 3)
        {
            SetHelpArrowAndText(3);
            // Step 4 follows after 7 s, but only if nothing has moved the count on in the
            // meantime.
            Invoke("ChangeHelpForSecondLevel", 7f);
        }
    }

    void ChangeHelpForSecondLevel()
    {
        if (StaticVariables.HelpCount == 3)
        {
            StaticVariables.HelpCount = 4;
            SetHelpArrowAndText(4);
        }

    }

    public void SetHelpArrowAndText(int _helpcount)
    {
        // Stops the previous step's arrow tween before the new step starts one.
        iTween.Stop(Arrow.gameObject);
        HelpText.text = helpProperties[_helpcount].HelpText;
        if (helpProperties[_helpcount].IsArrowRequired)
        {
            Arrow.gameObject.SetActive(true);
            Arrow.transform.rotation = Quaternion.Euler(Arrow.transform.rotation.x, Arrow.transform.rotation.y, helpProperties[_helpcount].ArrowRotation);
            Arrow.localPosition = helpProperties[_helpcount].IntialArrowPosition;
            // Loops back and forth between the start and end local positions every 0.75 s,
            // ignoring timeScale so the arrow keeps moving while gameplay is frozen.
            iTween.MoveTo(Arrow.gameObject, iTween.Hash("position", helpProperties[_helpcount].EndingArrowPosition, "time", 0.75f, "loopType", iTween.LoopType.pingPong, "islocal", true, "easeType", iTween.EaseType.linear, "IgnoreTimeScale", true));
        }
        else
        {
            Arrow.gameObject.SetActive(false);
        }
    }

    public void DeactivateHelpProperties()
    {

        HelpText.text = string.Empty;

        Arrow.gameObject.SetActive(false);
    }
}
