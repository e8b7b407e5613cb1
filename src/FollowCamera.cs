using UnityEngine;

public class FollowCamera : MonoBehaviour {
    public GameObject Ball;

    Vector3 Distance; // make this public if you want to edit in the inspector
   
	// Use this for initialization
	void Start () {
        
        // Offset is captured once at start.
        Distance = transform.position - Ball.transform.position; // distance from camera to character
    }
	
	// Update is called once per frame
	void Update () {
        // Only z follows the ball, clamped to 2–6. x and y stay where they were placed.
        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Clamp(Ball.transform.position.z + Distance.z,2,6));
    }
}
