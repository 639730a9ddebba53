using UnityEngine;

/// <summary>
/// Shows a page with a scale-in animation and hides it.
/// </summary>
public class PageAnimation : MonoBehaviour
{
    Vector3 pageScale;

    void Awake()
    {
        pageScale = transform.localScale;
    }

    /// <summary>
    /// With ignoreTimeScale the animation runs in unscaled time, so the page still opens while
    /// Time.timeScale is 0 (the pause page).
    /// </summary>
    public void Open(bool ignoreTimeScale = false)
    {
        gameObject.SetActive(true);
        // A page opened again before its animation ends starts again from its own scale.
        iTween.Stop(gameObject);
        transform.localScale = pageScale;
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.spring, "ignoretimescale", ignoreTimeScale));
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
