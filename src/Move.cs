using UnityEngine;

public class Move : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate(){
        // At 1/3 unit per second, wrapping from -30 back to 130 takes 480 seconds.
        transform.Translate(-0.333333333333f * Time.deltaTime, 0, 0);
        if (transform.position.x < -30f)
            transform.position = new Vector3(130, transform.position.y, transform.position.z);
	}
}
