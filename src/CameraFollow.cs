/*
 * Each frame, eases the camera toward the target's x and y while keeping its own depth, but only
 * once the target is at least slowMovementThreshhold away on either axis.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	public Transform whoToFollow;
	public float speed = 3f;
	public float slowSpeed = 3f;
	public float movementThreshhold = 3f;
	public float slowMovementThreshhold = 3f;

	[SerializeField] 
	private float xDifference;
	[SerializeField] 
	private float yDifference;
	private Vector3 moveTemp;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		xDifference = Mathf.Abs (whoToFollow.position.x - transform.position.x);
		yDifference = Mathf.Abs (whoToFollow.position.y - transform.position.y);
		moveTemp = whoToFollow.position;
		moveTemp.z = transform.position.z;
		if (xDifference >= slowMovementThreshhold || yDifference >= slowMovementThreshhold) {
			// Lerping by slowSpeed times frame time closes a fraction of the gap each frame: 3 × a
			// 0.02s frame moves the camera 6% of the remaining way.
			transform.position = Vector3.Lerp (transform.position, moveTemp, slowSpeed * Time.deltaTime);
		}
	}
}
