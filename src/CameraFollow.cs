/*
 * Each physics step, eases the camera toward a point behind the followed car and keeps it aimed
 * just above the car. Without a target it uses the object tagged Player, and if there is none it
 * disables itself.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	
	public Transform followTransform;
	public Vector3 positionOffset = new Vector3( 0, 6f, -10.0f );
	public Vector3 lookOffset = new Vector3( 0, 1f, 0 );
	public float moveSpeed = 4.0f;
	public float turnSpeed = 1.2f;
	Vector3 goalPos;
	
	void Start()
	{
		if( !followTransform ) 
        {
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if( player )
				followTransform = player.transform;
		}
		
		if( !followTransform ) 
        {
			enabled = false;
		}
	}
	
	void FixedUpdate()
	{
		if( !followTransform )
        {
			return;
		}
		
		goalPos = followTransform.position + followTransform.TransformDirection(positionOffset);
		// The offset is turned into the car's local frame so the camera stays behind it through
		// turns. Each step closes a fixed share of the gap, e.g. 0.02 × 4 = 8%.
		transform.position = Vector3.Lerp( transform.position, goalPos, Time.deltaTime * moveSpeed );
		
		transform.rotation = Quaternion.Lerp( transform.rotation, followTransform.rotation, Time.deltaTime * turnSpeed );
		
		transform.LookAt( followTransform.position + lookOffset );
	}
}
