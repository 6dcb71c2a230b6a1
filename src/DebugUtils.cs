/*
 * A persistent singleton component holding debug helpers. Instance creates it on demand under
 * Main's manager object, and Awake destroys any second copy so only one survives scene loads.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class DebugUtils : MonoBehaviour
{
	#region Singleton
	static DebugUtils instance = null;
	private DebugUtils()
	{
	}

	public static DebugUtils Instance
	{
		get
		{
			// First access creates the object, which requires Main.Instance to exist already.
			if (instance == null)
			{
                GameObject go = new GameObject("DebugUtils");
				instance = go.AddComponent<DebugUtils>();
                go.transform.parent = Main.Instance.managerParent.transform;
			}

			return instance;
		}
	}

	void Awake()
	{
		//Check if instance already exists
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		if (instance == null)
		{
			instance = GetComponent(typeof(DebugUtils)) as DebugUtils;
		}
		DontDestroyOnLoad(this);

		MyAwake();

	}
	#endregion

    List<string> messages;

	#region Thingsihave

    /// <summary>
    /// Because of Conditional("DEBUG"), builds without that symbol drop every call, including the
    /// evaluation of its arguments.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Assert(bool condition, string message)
    {
        if( !condition )
        {
            UnityEngine.Debug.LogError("ASSERT: " + message);
        }
    }

    void MyAwake()
    {
        messages = new List<string>();
    }

    void OnGUI()
    {
    }

    public static void Log(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }
	#endregion
}
