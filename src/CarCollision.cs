/*
 * When the car's trigger touches walls or parked cars while moving, this takes points off
 * Game.carlife and sends Crash to the root object.
 */
using UnityEngine;

public class CarCollision : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnTriggerEnter( Collider other )
	{		
		Rigidbody carRigidbody = this.transform.root.rigidbody;
		Vector3 carVelocity = carRigidbody.velocity;
		
		if( carVelocity.magnitude < 0.1 )
		{
			return;
		}
		switch( other.tag )
		{
		case "Walls":
			// Example at speed 3: a wall costs 10 × (int)6.6 = 60, so 100 becomes 40. The result
			// is clamped to 0–75, so any hit leaves at most 75.
			Game.carlife = Mathf.Clamp(Game.carlife - 10 * (int) ( carRigidbody.velocity.magnitude * 2.2f ),0,75);
			this.transform.root.SendMessage( "Crash", 1.0 );
			break;
		case "staticCar":
			// Against a parked car, (int)(3 × 1.5) = 4 is kept within 1–7, so the hit costs 40
			// points.
			Game.carlife = Mathf.Clamp(Game.carlife - 10 * Mathf.Clamp((int) ( carRigidbody.velocity.magnitude * 1.5f ),1,7),0,75);
			this.transform.root.SendMessage( "Crash", 0.0 );
			break;
		}
	}
	
	void OnTriggerStay( Collider other )
	{
	}
}
