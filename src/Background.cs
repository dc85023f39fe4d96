/*
 * Each frame, after the camera has moved, shifts this object along x by the camera's x travel
 * divided by 50 and multiplied by speed, in the direction opposite to the camera.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
	public float speed = 1.0f;
	public bool DistanceMode = false;

	private Transform cameraTransform;
	private Vector3 lastPosition;
    private void Start()
    {
        cameraTransform = GameObject.Find("Main Camera").transform;
        lastPosition = cameraTransform.position;
    }

    void LateUpdate()
    {
		float d = transform.position.x - cameraTransform.position.x;
		if ( !DistanceMode || (d > -10 && d < 50))
		{
			// If the camera moves +5, the object moves -0.1 at speed 1. Outside DistanceMode's
			// window lastPosition is not refreshed, so that travel is applied on re-entry.
			float distance = lastPosition.x - cameraTransform.position.x;
			transform.position = transform.position + new Vector3( (distance / 50.0f) * speed, 0.0f, 0.0f );
        	lastPosition = cameraTransform.position;
		}
    }
}
