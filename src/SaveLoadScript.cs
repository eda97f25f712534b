/*
 * Holds the last awakened instance and forwards each name it gets to
 * SketchMemoryScript.RequestAsyncImport.
 */
using UnityEngine;

public class SaveLoadScript : MonoBehaviour
{
	public static SaveLoadScript m_Instance = null;

	void Awake()
	{
		m_Instance = this;
	}

	public void ImportFromResources(string sName)
	{
		SketchMemoryScript.m_Instance.RequestAsyncImport(sName, true);
	}
}
