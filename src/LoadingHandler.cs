using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Loading scene's script: loads the scene that the caller put in StaticVariables.NextSceneToLoad.
/// </summary>
public class LoadingHandler : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadScene(StaticVariables.NextSceneToLoad);
    }
}
