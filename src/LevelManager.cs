/*
 * Holds values that outlive a scene change: the current stage number, the next scene name, the
 * menu camera's X and Z, an unlock status, and an in/out stage with its status text. Each setter
 * stores its argument unchanged and each getter returns it, with no checks.
 */
using UnityEngine;
public class LevelManager : MonoBehaviour {

	private string nowStageNum = "0";
	private string strNextSceneName = string.Empty;
	/// <summary>
	/// Both camera values stay 0 until set, and the bootstrap treats an X of exactly 0 as showing
	/// label "1".
	/// </summary>
	private float cameraVectorZ = 0.0f;
	private float cameraVectorX = 0.0f;

	public int intUnLockStatus = 0;
	public int intInOutStage = 0;
	public string strInOutStatus;

	public void setInOutStage(int InOutStage, string InOutStatus)
	{
		intInOutStage = InOutStage;
		strInOutStatus = InOutStatus;
	}

	public int getInOutStage()
	{
		return intInOutStage;
	}

	public string getInOutStatus()
	{
		return strInOutStatus;
	}

	public void setUnLockStatus(int unLockStatus)
	{
		intUnLockStatus = unLockStatus;
	}
	
	public int getUnLockStatus()
	{
		return intUnLockStatus;
	}

	public void setNextSenceName(string NextSceneName) 
	{
		strNextSceneName = NextSceneName;
	}

	public string getNextSceneName() 
	{
		return strNextSceneName;
	}

	public void setNowStage(string stageNum) 
	{
		nowStageNum = stageNum;
	}

	public void setCameraZ(float vectorZ)
	{
		cameraVectorZ = vectorZ;
	}

	public void setCameraX(float vectorX)
	{
		cameraVectorX = vectorX;
	}

	public float getCameraZ()
	{
		return cameraVectorZ;
	}

	public float getCameraX()
	{
		return cameraVectorX;
	}

	public string getNowStage()
	{
		return nowStageNum;
	}
}
