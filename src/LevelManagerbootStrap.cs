/*
 * Runs at scene start to keep one LevelManager alive across scenes. If none is found by name, it
 * spawns the prefab and keeps it across loads. Otherwise it moves the menu camera to the stored X
 * and Z and sets a label.
 */
using UnityEngine;

public class LevelManagerbootStrap : MonoBehaviour {

	public GameObject prefabLM;
    public GUIText nowScene;
    public Camera cameraMainMenu;

	// Use this for initialization
	void Start () {

		GameObject LM = GameObject.Find("LevelManager");
		if (LM == null)
		{
			GameObject gameObject = (GameObject)Object.Instantiate(prefabLM);
			// This name must match the one searched for above, or every load would spawn another
			// copy.
			gameObject.name = "LevelManager";
			DontDestroyOnLoad(gameObject);
		}else{
			
			LevelManager levelManager = LM.GetComponent<LevelManager>();
			
			float temX = levelManager.getCameraX();
			float temZ = levelManager.getCameraZ();
            
            if (temX == 0)
            {
                nowScene.text = "1";
            }
            else
            {
                nowScene.text = "2";
            }
            
            cameraMainMenu.transform.position = new Vector3(temX, cameraMainMenu.transform.position.y, temZ);
		}
		
		Destroy(gameObject);
	}
}
