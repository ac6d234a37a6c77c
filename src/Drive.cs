/*
 * Maps the input axes onto the wheels each frame: rear wheels get motor or brake torque, front
 * wheels get steering. The keyboard axes add up with the on-screen buttons and the tilt sensors
 * that Parking and Menu send; an inactive car gets full brake only.
 */
using UnityEngine;
using System.Collections;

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
	
	bool isActive;
	Hashtable buttonStates;
	Hashtable sensorStates;

	void Update(){
		float horizontal=Input.GetAxis("Horizontal")+sensor("Horizontal")+held("btnRight")-held("btnLeft");
		float vertical=Input.GetAxis("Vertical")+sensor("Vertical")+held("btnUp")-held("btnDown");
		steer=Mathf.Clamp(horizontal,-1,1);
		motor=Mathf.Clamp(vertical,0,1);
		// Example: Vertical -0.5 gives motor 0 and brake 0.5, so brakeTorque is 15. Motor is never
		// negative.
		brake=-1* Mathf.Clamp( vertical, -1, 0);
		if(!isActive){
			steer=0;
			motor=0;
			brake=1;
		}

		rwheelL.motorTorque=motorMax*motor;
		rwheelR.motorTorque=motorMax*motor;
		rwheelL.brakeTorque=brakeMax*brake;
		rwheelR.brakeTorque=brakeMax*brake;
		fwheelL.steerAngle=steerMax*steer;
		fwheelR.steerAngle=steerMax*steer;
		
	}
	
	float held(string btnName){
		return buttonStates!=null && (int)buttonStates[btnName]>-1 ? 1 : 0;
	}
	
	float sensor(string axisName){
		return sensorStates!=null ? (float)sensorStates[axisName] : 0;
	}
	
	void setActive(bool active){
		isActive=active;
	}
	
	void updateButtonStates(Hashtable states){
		buttonStates=states;
	}
	
	void updateSensorsVars(Hashtable states){
		sensorStates=states;
	}
	
	// The hit takes that share of the speed: a wall (1.0) stops the car, a parked car (0.0) leaves it.
	void Crash(double share){
		rigidbody.velocity=rigidbody.velocity*(1-(float)share);
	}
}
