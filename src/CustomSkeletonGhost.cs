using UnityEngine;

/// <summary>
/// The ghost trail effect on the character's skeleton. The character only holds a reference to it.
/// </summary>
public class CustomSkeletonGhost : MonoBehaviour
{
}
