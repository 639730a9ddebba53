/*
 * Checks that an offline start reports no internet, still moves on to BaseScene, and reads coins
 * from a GameData.json written to the save folder beforehand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : WorldTest
{
    [Fact]
    public void OfflineStartLoadsTheSavedGameAndTheNextScene()
    {
        System.IO.Directory.CreateDirectory(SaveFolder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(SaveFolder, "GameData.json"), JsonUtility.ToJson(new GameData { CashPref = 1234 }));
        StartGame(online: false);
        Assert.False(PluginManager.Instance.isInternetAvailable);
        Assert.Equal("BaseScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1234, StaticVariables.Instance.GetCoins);
    }
}
