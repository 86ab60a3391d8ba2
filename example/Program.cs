/*
 * Runs the game's startup outside the engine. It sets the data and save folders, builds a
 * LevelManager prefab, and loads the main menu twice, so the second load meets the LevelManager
 * the first one left. Between the two loads it moves that LevelManager's stored camera X and Z. It
 * then opens the save database, runs its version update, checks and records one exam, and prints
 * every stored exam record.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does the engine's part and no more: loads the main menu twice, then records one exam.
public static class Program
{
    public static void Main(string[] args)
    {
        Application.dataPath = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        // An optional first argument picks the save folder, and setting the path creates the
        // folder so the database can be written there.
        Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "save");
        PlayerPrefs.SetString("twm", "0");

        // The LevelManager prefab is an asset, made before the scene loads.
        GameObject prefab = new GameObject("LevelManager");
        // LoadScene drops this object from the live list because it is never kept, so later Finds
        // see only the copy made from it.
        prefab.AddComponent<LevelManager>();

        LoadMainMenu(prefab);
        LevelManager levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        levelManager.setCameraX(12.5f);
        levelManager.setCameraZ(-3f);
        // A second load must not add another LevelManager; BootstrapTests expects the same one to
        // survive and the camera to take the stored X and Z.
        LoadMainMenu(prefab);

        SQLiteFunction game = new SQLiteFunction();
        game.UpdateDBVersion();
        Console.WriteLine("Exam start check: " + game.ExamStartCheck());
        string[] result = game.ExamUpdateScore(180, 12, 4);
        Console.WriteLine("Exam age: " + result[0] + ", new day best: " + result[1]);
        DataTable records = game.DataRead("select * from ExamScoreRecord");
        foreach (var row in records.Rows)
            Console.WriteLine("Exam record: " + row["ExamDate"] + " score " + row["ExamScore"] + " age " + row["ExamAge"]);
    }

    // Builds the main menu as its scene holds it, starts the bootstrap and prints what it left.
    public static LevelManagerbootStrap LoadMainMenu(GameObject prefab)
    {
        // Clearing first removes every unkept object, including the previous menu's camera and
        // text, before this load builds fresh ones.
        SceneManager.LoadScene("MainMenu");
        GUIText nowScene = new GameObject("NowScene").AddComponent<GUIText>();
        Camera camera = new GameObject("MainMenuCamera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, 0);
        GameObject boot = new GameObject("LevelManagerbootStrap");
        LevelManagerbootStrap bootStrap = boot.AddComponent<LevelManagerbootStrap>();
        bootStrap.prefabLM = prefab;
        bootStrap.nowScene = nowScene;
        bootStrap.cameraMainMenu = camera;
        // Start is called by reflection on each component, over a copy of the list, so components
        // added during Start do not break the loop.
        boot.SendMessage("Start");

        Vector3 position = camera.transform.position;
        Console.WriteLine("Main menu: LevelManager " + (GameObject.Find("LevelManager") != null ? "exists" : "missing")
            + ", text \"" + nowScene.text + "\", camera (" + position.x + ", " + position.y + ", " + position.z + ")");
        return bootStrap;
    }
}
