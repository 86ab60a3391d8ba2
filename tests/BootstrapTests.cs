using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's statics are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootstrapTests
{
    // Builds the main menu as its scene holds it and starts the bootstrap, as the engine does.
    private static Camera LoadMainMenu(GameObject prefab, GUIText nowScene)
    {
        SceneManager.LoadScene("MainMenu");
        Camera camera = new GameObject("MainCamera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 5, 0);
        GameObject boot = new GameObject("LevelManagerbootStrap");
        LevelManagerbootStrap bootStrap = boot.AddComponent<LevelManagerbootStrap>();
        bootStrap.prefabLM = prefab;
        bootStrap.nowScene = nowScene;
        bootStrap.cameraMainMenu = camera;
        boot.SendMessage("Start");
        Assert.Null(GameObject.Find("LevelManagerbootStrap"));
        return camera;
    }

    [Fact]
    public void BootstrapKeepsOneLevelManagerAndRestoresTheCamera()
    {
        GameObject prefab = new GameObject("LevelManager");
        prefab.AddComponent<LevelManager>();
        GUIText nowScene = new GameObject("NowScene").AddComponent<GUIText>();

        LoadMainMenu(prefab, nowScene);
        GameObject levelManager = GameObject.Find("LevelManager");
        Assert.NotSame(prefab, levelManager);
        Assert.NotSame(prefab.GetComponent<LevelManager>(), levelManager.GetComponent<LevelManager>());

        levelManager.GetComponent<LevelManager>().setCameraX(3);
        levelManager.GetComponent<LevelManager>().setCameraZ(-4);
        Camera camera = LoadMainMenu(prefab, nowScene);
        Assert.Same(levelManager, GameObject.Find("LevelManager"));
        Assert.Equal("2", nowScene.text);
        Assert.Equal(new Vector3(3, 5, -4), camera.transform.position);

        levelManager.GetComponent<LevelManager>().setCameraX(0);
        LoadMainMenu(prefab, nowScene);
        Assert.Equal("1", nowScene.text);
    }
}
