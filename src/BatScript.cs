/*
 * Spins Wings about its local X axis at WingSpeed × 100 degrees per second.
 */
using UnityEngine;

public class BatScript : MonoBehaviour
{

	public Transform Wings;
	public float WingSpeed = 4f;


	void Start ()
	{
	}
	
	void Update ()
	{
		Wings.Rotate(WingSpeed * Time.deltaTime * 100, 0, 0);
	}
}
