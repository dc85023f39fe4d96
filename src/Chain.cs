using UnityEngine;

public class Chain : MonoBehaviour {
	public bool removeDirection = false;
	/// <summary>
	/// Holds a Transform despite the name; null until assigned.
	/// </summary>
	public Transform attachedGameObject;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
