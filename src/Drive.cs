/*
 * Maps the input axes onto the wheels each frame: rear wheels get motor or brake torque, front
 * wheels get steering.
 */
using UnityEngine;

public class Drive : MonoBehaviour{

	public WheelCollider fwheelL;
	public WheelCollider fwheelR;
	public WheelCollider rwheelL;
	public WheelCollider rwheelR;
	
	public float steerMax=30;
	public float motorMax=30;
	public float brakeMax=30;
	
	public float steer;
	public float motor;
	public float brake;

	void Update(){
		steer=Mathf.Clamp(Input.GetAxis("Horizontal"),-1,1);
		motor=Mathf.Clamp(Input.GetAxis("Vertical"),0,1);
		// Example: Vertical -0.5 gives motor 0 and brake 0.5, so brakeTorque is 15. Motor is never
		// negative.
		brake=-1* Mathf.Clamp( Input.GetAxis("Vertical"), -1, 0);

		rwheelL.motorTorque=motorMax*motor;
		rwheelR.motorTorque=motorMax*motor;
		rwheelL.brakeTorque=brakeMax*brake;
		rwheelR.brakeTorque=brakeMax*brake;
		fwheelL.steerAngle=steerMax*steer;
		fwheelR.steerAngle=steerMax*steer;
		
	}
}
