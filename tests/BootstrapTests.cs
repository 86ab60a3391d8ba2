/*
 * Checks the main menu bootstrap across three loads of the scene, with one LevelManager prefab
 * shared by all of them.
 */
using UnityEngine;
using Xunit;

// The stand-in's statics are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootstrapTests
{
    [Fact]
    public void BootstrapKeepsOneLevelManagerAndRestoresTheCamera()
    {
        GameObject prefab = new GameObject("LevelManager");
        prefab.AddComponent<LevelManager>();

        Program.LoadMainMenu(prefab);
        // The bootstrap removes itself, and the LevelManager it leaves is a copy, not the prefab.
        Assert.Null(GameObject.Find("LevelManagerbootStrap"));
        GameObject levelManager = GameObject.Find("LevelManager");
        Assert.NotSame(prefab, levelManager);
        Assert.NotSame(prefab.GetComponent<LevelManager>(), levelManager.GetComponent<LevelManager>());

        levelManager.GetComponent<LevelManager>().setCameraX(3);
        levelManager.GetComponent<LevelManager>().setCameraZ(-4);
        LevelManagerbootStrap bootStrap = Program.LoadMainMenu(prefab);
        Assert.Same(levelManager, GameObject.Find("LevelManager"));
        // After a nonzero camera X, the second load sets the text to 2 and puts the camera at the
        // stored X and Z, keeping height 10.
        Assert.Equal("2", bootStrap.nowScene.text);
        Assert.Equal(new Vector3(3, 10, -4), bootStrap.cameraMainMenu.transform.position);

        levelManager.GetComponent<LevelManager>().setCameraX(0);
        Assert.Equal("1", Program.LoadMainMenu(prefab).nowScene.text);
    }
}
