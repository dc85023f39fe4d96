/*
 * Lazily creates a single GameObject that survives scene loads and hosts this component, so any
 * code can start coroutines on it and stop them; a null handle only logs a warning.
 */
using System.Collections;
using UnityEngine;

public class CoroutineController : MonoBehaviour
{
	#region Instance

	static CoroutineController _instance;

	public static CoroutineController Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject Go = new GameObject("_CoroutineController");
				_instance = Go.AddComponent<CoroutineController>();
				DontDestroyOnLoad(Go);
			}
			return _instance;
		}
	}

	#endregion Instance

	public Coroutine StartChildCoroutine(IEnumerator coroutineMethod)
	{
		return StartCoroutine(coroutineMethod);
	}

	public void StopChildCoroutine(Coroutine coroutine)
	{
		if (coroutine == null)
		{
			Debug.LogWarning("coroutine doesn't exist!");
			return;
		}

		StopCoroutine(coroutine);
	}
}
