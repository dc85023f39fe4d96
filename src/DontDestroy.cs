using UnityEngine;

/// <summary>
/// Keeps the game object alive when a new scene is loaded
/// </summary>
public class DontDestroy : MonoBehaviour
{
	/// <summary>
	/// Survives scene loads; a second copy placed in a later scene is not removed here.
	/// </summary>
	private void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
	}
}
