/*
 * Plays scene-dependent audio. Awake chooses background music from the active scene name: menu and
 * selection clips go on BGSource, and any other scene runs SelectAmbience. Level complete and
 * level fail stop background music before their own source plays, and the button sound has its own
 * source.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour {
  
    public static SoundManager Instance;
    [SerializeField] AudioMixerGroup ThemeAmbience;
    public AudioClip MenuBG;
    public AudioClip SelectionBG;
    public AudioClip[] GamePlayBG;
    [SerializeField] AudioClip DesertThemeMusic;

    [Header("Sound Sources")]
    public AudioSource BGSource;
    public AudioSource LevelComplete;
    public AudioSource LevelFail;
    [SerializeField] AudioSource ButtonSource;
    [SerializeField] AudioSource CityThemeAmbience;
    [SerializeField] AudioSource EgyptThemeAmbience;
    [SerializeField] AudioSource SeaThemeAmbience;

    private void Awake()
    {
        Instance = this;

        if (SceneManager.GetActiveScene().name == SceneNames.Menu)
        {
            BGSource.clip = MenuBG;
            BGSource.Play();
        }
        else if (SceneManager.GetActiveScene().name == SceneNames.DinoSelection)
        {
            BGSource.clip = SelectionBG;
            BGSource.Play();
        }
        else
        {
            SelectAmbience();
        }
    }

    void OnDestroy()
    {
        // Cleared so the static handle does not point at a destroyed manager after the scene
        // unloads.
        Instance = null;
    }
    void SelectAmbience()
    {
        // Substring match on the gameplay scene name. City and sea start only their ambience,
        // Egypt also swaps in the desert music, and no match leaves everything silent.
        string SceneName = StaticVariables.Instance.ReturnGamePlayScene;
        if (SceneName.Contains(SceneNames.CityLevels))
        {
            CityThemeAmbience.Play();
            
        }
        else if (SceneName.Contains(SceneNames.EgyptLevels))
        {
            EgyptThemeAmbience.Play();
            BGSource.clip = DesertThemeMusic;
            BGSource.Play();
        }
        else if (SceneName.Contains(SceneNames.SeaLevels))
        {
            SeaThemeAmbience.Play();
        }  
    }
    public void PlayLevelCompleteSound()
    {
        if (BGSource.isPlaying)
        {
            BGSource.Stop();
        }
        LevelComplete.Play();
    }

    public void PlayLevelFailSound()
    {
        if (BGSource.isPlaying)
        {
            BGSource.Stop();
        }
        LevelFail.Play();
    }

    public void PlayButtonSound()
    {
        ButtonSource.Play();
    }
}
