/*
 * Scene name strings used for comparisons. The level entries are matched by substring in
 * SoundManager, so any scene whose name contains one counts as that level set.
 */
using UnityEngine;

public class SceneNames : MonoBehaviour
{
    public static string Menu = "Menu";
    public static string Loading = "Loading";
    public static string DinoSelection = "DinoSelection";
    public static string EgyptLevels = "Egypt_set_Baked";
    public static string CityLevels = "City_set";
    public static string SeaLevels = "SeaSet";
}
