/*
 * Runs the parking loop on the checkpoint trigger itself. startGame resets the bay table and calls
 * adquireNewPosition, which puts the car at the door, fills random bays with static cars and moves
 * this trigger onto a free bay. When the car stops inside the trigger at an accepted heading,
 * OnTriggerStay scores the run and calls adquireNewPosition again. That starts a HOTween whose
 * completion calls onCarParked. The state alternates between GOTO_PLACE (drive to a bay) and
 * GOTO_DOOR (take over a parked car and drive it back to the door). The player is always
 * CameraFollow's target.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;

public class Checkpoint : MonoBehaviour {
    /// <summary>
    /// startGame tweens this field by its name string and Update copies it into the texture offset,
    /// so renaming it breaks the scrolling.
    /// </summary>
    public float texture_offset_y;
    public enum CurrentCarStates { FIRST, WAIT, GOTO_PLACE, GOTO_DOOR };

    /// <summary>
    /// One entry per child of carpositions, by child index. The same index is the suffix in the
    /// "staticCar_" object names.
    /// </summary>
    public enum CarsPositionStates { FREE, CHECKPOINT, STATIC_CAR };

    private Transform carpositions;

    /// <summary>
    /// Index of the bay holding the checkpoint, or -1 while the checkpoint is at the door or not
    /// yet placed.
    /// </summary>
    private int nCurrentTargetCarPosition;

    private CarsPositionStates[] carpositionsStates;

    private CurrentCarStates currentcarstate;

    private Transform targetArrow;

    /// <summary>
    /// Flat x/z distance from the car to the checkpoint at the start of a leg. It scales the time
    /// part of the score.
    /// </summary>
    float parkingDistance;

    /// <summary>
    /// Counts seconds only while Game.isTimeOn is set.
    /// </summary>
    float parkingTime;

    CameraFollow cf;

    // Use this for initialization
    void Start () {
        carpositions = GameObject.Find("carpositions").transform;

        targetArrow = GameObject.Find("targetArrow").transform;

        cf = GameObject.Find("Main Camera").GetComponent<CameraFollow>();
	}

    public void startGame()
    {
        // The order matters: the table must be all FREE and the state FIRST before
        // adquireNewPosition, so that it takes the first-car path.
        nCurrentTargetCarPosition = -1;

        initializeCarPositionsStates();

        currentcarstate = CurrentCarStates.FIRST;

        texture_offset_y = -0.001f;

        // Moves the offset from -0.001 to 0.01 and back every 0.2 s, with no end.
        HOTween.To(this, 0.2f, new TweenParms()
        .Prop("texture_offset_y", 0.01f)
        .Loops(-1, LoopType.Yoyo)
        .Ease(EaseType.EaseInOutQuad));

        adquireNewPosition();
    }

    public void deleteParking()
    {
        // Static cars are found by name through their bay index, so only bays marked STATIC_CAR
        // are searched.
        if (carpositions)
        {
            for (int i = 0; i < carpositions.childCount; ++i)
            {
                if (carpositionsStates[i] == CarsPositionStates.STATIC_CAR)
                {
                    GameObject go = GameObject.Find("staticCar_" + i.ToString());

                    if (go)
                    {
                        DestroyImmediate(go);
                    }
                }
            }
        }

        // A null table makes the next adquireNewPosition rebuild it, and makes a pending
        // onCarParked callback return at once.
        carpositionsStates = null;

        transform.position = new Vector3(0f, 0f, 0f);

        targetArrow.GetComponent<ArrowNextDestiny>().UpdateTarget(null);
        targetArrow.GetComponent<ArrowNextDestiny>().UpdatePlayer(null);
        targetArrow.position = new Vector3(0f, 0f, 0f);
    }

    private void initializeCarPositionsStates()
    {
        carpositionsStates = new CarsPositionStates[carpositions.childCount];
        for (int i = 0; i < carpositions.childCount; ++i)
        {
            carpositionsStates[i] = CarsPositionStates.FREE;
        }
    }

    /// <summary>
    /// This runs as a HOTween completion callback, after the parked car or the leaving car has
    /// finished its move.
    /// </summary>
    public void onCarParked()
    {
        if (cf.followTransform == null || carpositionsStates == null)
            return;

        switch (currentcarstate)
        {
            // The car just parked in a bay. This picks another occupied bay and frees it, freezes
            // the player as a static car, and makes the picked car drivable.
            case CurrentCarStates.GOTO_PLACE:
                currentcarstate = CurrentCarStates.GOTO_DOOR;

                int nNewCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);

                // The loop skips the bay just filled, which adquireNewPosition has already marked
                // STATIC_CAR, so the player never takes back its own car.
                while (nCurrentTargetCarPosition == nNewCheckPoint || carpositionsStates[nNewCheckPoint] != CarsPositionStates.STATIC_CAR)
                {
                    nNewCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);
                }

                carpositionsStates[nNewCheckPoint] = CarsPositionStates.FREE;
                GameObject carDestroyed = GameObject.Find("staticCar_" + nNewCheckPoint.ToString());
                Transform carDestroyedTransform = carDestroyed.transform;
                // Texture names follow "texCar<model>_<colour>", so Substring(3, 4) of "texCar2_3"
                // gives "Car2". This loads the matching "staticCar2" prefab.
                String tex_name = cf.followTransform.FindChild("Body").gameObject.renderer.material.GetTexture("_MainTex").name;
                GameObject staticCopy = (GameObject)Instantiate(Resources.Load<GameObject>("static" + tex_name.Substring(3, 4)));
                staticCopy.transform.position = cf.followTransform.position;
                staticCopy.transform.Translate(new Vector3(0, 0.4f, 0), Space.Self);
                staticCopy.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                staticCopy.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>(tex_name));

                carpositionsStates[nCurrentTargetCarPosition] = CarsPositionStates.STATIC_CAR;

                // The name follows the bay index, so later lookups and deleteParking can find this
                // static copy.
                staticCopy.name = "staticCar_" + nCurrentTargetCarPosition.ToString();
                DestroyImmediate(cf.followTransform.gameObject);

                tex_name = carDestroyed.renderer.material.GetTexture("_MainTex").name;
                // The picked static car's texture gives the drivable prefab name. For example,
                // "texCar4_1" loads "Car4".
                GameObject carLoaded = (GameObject)Instantiate(Resources.Load<GameObject>(tex_name.Substring(3, 4)));
                carLoaded.transform.position = carDestroyedTransform.position;
                carLoaded.transform.Translate(new Vector3(0, 0.4f, 0), Space.Self);
                carLoaded.transform.rotation = carDestroyedTransform.rotation;
                carLoaded.transform.Rotate(0f, 90f, 0f);
                carLoaded.transform.FindChild("Body").renderer.material.SetTexture("_MainTex", Resources.Load<Texture>(tex_name));
                DestroyImmediate(carDestroyed);

                targetArrow.GetComponent<ArrowNextDestiny>().UpdatePlayer(carLoaded.transform);
                cf.followTransform = carLoaded.transform;
                parkingDistance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(carLoaded.transform.position.x, carLoaded.transform.position.z));

                carLoaded.SendMessage("setActive", true);
                Game.isTimeOn = true;
                targetArrow.renderer.enabled = true;
                // The next target is the door checkpoint, not a bay.
                nCurrentTargetCarPosition = -1;
                Game.carlife = 100;
                break;
            case CurrentCarStates.GOTO_DOOR:
                // Turns the door back to z 0 after the swing made in the GOTO_DOOR branch of
                // adquireNewPosition.
                HOTween.To(GameObject.Find("door").transform, 1f, new TweenParms()
                    .Prop("rotation", new Vector3(0, 180, 0), false)
                    .Ease(EaseType.EaseInOutQuad));

                // Draws bays until one is FREE. That bay becomes the next checkpoint.
                int nCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);
                while (carpositions != null && carpositionsStates[nCheckPoint] != CarsPositionStates.FREE)
                {
                    nCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);
                }
                carpositionsStates[nCheckPoint] = CarsPositionStates.CHECKPOINT;

                transform.position = carpositions.GetChild(nCheckPoint).transform.position;
                transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
                
                currentcarstate = CurrentCarStates.GOTO_PLACE;
                nCurrentTargetCarPosition = nCheckPoint;
                targetArrow.GetComponent<ArrowNextDestiny>().UpdateTarget( transform );

                DestroyImmediate(cf.followTransform.gameObject);

                // The int overload of Random.Range leaves out the maximum, so the model is 1–4 and
                // the colour (index2) is 1–3.
                short index1 = (short)UnityEngine.Random.Range(1, 5);
                GameObject newpj = (GameObject)Instantiate(Resources.Load("Car" + index1.ToString()));
                cf.followTransform = newpj.transform;

                Transform carAtDoor = GameObject.Find("carAtDoor").transform;
                newpj.transform.position = carAtDoor.position;
                newpj.transform.rotation = carAtDoor.rotation;
                parkingDistance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(newpj.transform.position.x, newpj.transform.position.z));
                parkingTime = 0f;

                short index2 = (short)UnityEngine.Random.Range(1, 4);
                newpj.transform.FindChild("Body").gameObject.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>("texCar" + index1.ToString() + "_" + index2.ToString()));

                targetArrow.GetComponent<ArrowNextDestiny>().UpdatePlayer(newpj.transform);

                newpj.SendMessage("setActive", true);
                Game.isTimeOn = true;
                Game.carlife = 100;
                targetArrow.renderer.enabled = true;
                break;
        }
    }


    /// <summary>
    /// Called by startGame and by OnTriggerStay after a successful park. The branch taken depends
    /// on currentcarstate.
    /// </summary>
    public void adquireNewPosition()
	{
		if( carpositions )
		{
            if (carpositionsStates == null)
            {
                initializeCarPositionsStates();
            }

            // The current car is whatever the camera follows. onCarParked updates that field
            // whenever it swaps cars.
            Transform playerTransform = GameObject.Find("Main Camera").GetComponent<CameraFollow>().followTransform;
            Transform carAtDoor = GameObject.Find("carAtDoor").transform;
            Game.carlife = 100;

            switch (currentcarstate)
            {
                case CurrentCarStates.FIRST:
                    playerTransform.position = carAtDoor.position;
                    playerTransform.rotation = carAtDoor.rotation;
                
                    // The bay is marked before the static cars are placed, so
                    // placeStaticCarsInPlaces never puts a car on it.
                    int nCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);
                    carpositionsStates[nCheckPoint] = CarsPositionStates.CHECKPOINT;

                    transform.position = carpositions.GetChild(nCheckPoint).transform.position;
                    transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
                    placeStaticCarsInPlaces(42);
                
                    currentcarstate = CurrentCarStates.GOTO_PLACE;
                    nCurrentTargetCarPosition = nCheckPoint;
                    targetArrow.GetComponent<ArrowNextDestiny>().UpdateTarget( transform );

                    // Example: checkpoint at (10, 0, 40) and car at (10, 0, 0) gives 40.
                    parkingDistance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(playerTransform.position.x, playerTransform.position.z));
                    parkingTime = 0f;
                    break;
                // The state stays GOTO_PLACE, so the tween's callback takes onCarParked's
                // GOTO_PLACE branch.
                case CurrentCarStates.GOTO_PLACE:
                    
                    playerTransform.gameObject.SendMessage("setActive", false);

                    Game.isTimeOn = false;
                    targetArrow.renderer.enabled = false;
                    carpositionsStates[nCurrentTargetCarPosition] = CarsPositionStates.STATIC_CAR;
                    

                    // The move is absolute (false) and goes to this trigger's current position,
                    // which is the bay.
                    HOTween.To(playerTransform, 0.1f, new TweenParms()
                        .Prop("position", transform.position, false)
                        .Ease(EaseType.EaseInOutQuad)
                        .OnStepComplete(new TweenDelegate.TweenCallback(onCarParked)));
                    // The bay position was already copied into the tween, since Vector3 is a value
                    // type. Moving the trigger to the door afterwards does not change where the
                    // car goes. The 90° turn makes OnTriggerStay use the reverse bands.
                    transform.position = carAtDoor.position;
                    transform.Rotate(new Vector3(0,90,0));

                    parkingTime = 0f;
                    break;
                // The car parked at the door checkpoint. It loses wheels, colliders and gravity so
                // the tween alone moves it out.
                case CurrentCarStates.GOTO_DOOR:

                    transform.Translate(0,0,0);
                    playerTransform.gameObject.SendMessage("setActive", false);
                    WheelCollider[] wheelColliders = playerTransform.GetComponentsInChildren<WheelCollider>();
                    
                    foreach (WheelCollider wheel in wheelColliders)
                    {
                        wheel.enabled = false;
                    }
                    Collider[] carColliders = playerTransform.GetComponentsInChildren<Collider>();
                    foreach (Collider carPart in carColliders)
                    {
                        carPart.enabled = false;
                    }

                    playerTransform.GetComponent<Rigidbody>().Sleep();
                    playerTransform.GetComponent<Rigidbody>().useGravity = false;

                    Game.isTimeOn = false;
                    targetArrow.renderer.enabled = false;
                    
                    
                    // The move is relative (true): x ends exactly at carAtDoor's x, y stays the
                    // same and z grows by 10.
                    HOTween.To(playerTransform, 1f, new TweenParms()
                        .Prop("position", new Vector3(carAtDoor.position.x - playerTransform.position.x, 0, 10.0f), true)
                        .Ease(EaseType.EaseOutQuad)
                        .OnStepComplete(new TweenDelegate.TweenCallback(onCarParked)));
                    // The door swings to z -66 while the car leaves. onCarParked turns it back.
                    HOTween.To(GameObject.Find("door").transform, 0.6f, new TweenParms()
                    .Prop("rotation", new Vector3(0, 180, -66), false)
                    .Ease(EaseType.EaseInOutQuad));
                    break;
            }
		}
	}

	/// <summary>
	/// The retry loop ends only on a FREE bay, so carpositions needs at least nCars + 1 children,
	/// since one bay is already the checkpoint.
	/// </summary>
	void placeStaticCarsInPlaces( int nCars )
	{
	    for( int i = 0; i < nCars; ++i )
	    {
            int nCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);
            while (carpositionsStates[nCheckPoint] != CarsPositionStates.FREE)
            {
                nCheckPoint = UnityEngine.Random.Range(0, carpositions.childCount);
            }

	        carpositionsStates[nCheckPoint] = CarsPositionStates.STATIC_CAR;

	        short index = (short)UnityEngine.Random.Range(1, 5);
            GameObject newCar = (GameObject)Instantiate(Resources.Load("staticCar" + index.ToString()));
            short index2 = (short)UnityEngine.Random.Range(1, 4);
            newCar.renderer.material.SetTexture("_MainTex", Resources.Load<Texture>("texCar" + index.ToString() + "_" + index2.ToString()));
	        // Range(0, 100) > 50 holds for 51–99, so 49 of 100 cars are turned round.
	        if( UnityEngine.Random.Range( 0, 100 ) > 50 )
	        {
                newCar.transform.Rotate(new Vector3(0, 180, 0));
	        }
	        newCar.transform.position = carpositions.GetChild(nCheckPoint).transform.position;
            // Lifts the car by 0.4 and shifts it by up to 0.5 along its own x axis, so cars do not
            // line up exactly.
            newCar.transform.Translate(new Vector3(UnityEngine.Random.Range(0.0f, 0.5f), 0.4f, 0), Space.Self);
            newCar.name = ("staticCar_" + nCheckPoint.ToString());
	    }
	}

	// Update is called once per frame
	void Update ()
    {
        // Applies the tweened offset to the first material each frame, which scrolls its texture.
        renderer.materials[0].SetTextureOffset("_MainTex", new Vector2(0f, texture_offset_y));

        if (Game.isTimeOn)
        {
            parkingTime += Time.deltaTime;
        }
    }


    void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody && Game.isTimeOn)
        {
            // The magnitude is the same in local and world space, so this is the car's speed.
            Vector3 localVelocity = other.transform.InverseTransformDirection(other.attachedRigidbody.velocity);
            float dx = Mathf.Pow(this.transform.position.x - other.transform.position.x, 2f);
            float dz = Mathf.Pow(this.transform.position.z - other.transform.position.z, 2f);
            float dir = other.transform.eulerAngles.y;
            // Bays keep yaw 0 and the door checkpoint is turned 90°, so this is true only at the
            // door.
            bool reverseParking = (this.transform.eulerAngles.y > 0);

            // The car must move under 0.5, be within 2.5 flat units of the trigger, and face an
            // accepted band. eulerAngles.y stays below 360, so the last band ends at 360.
            if (Mathf.Abs(localVelocity.magnitude) < 0.5
                && Mathf.Sqrt(dx + dz) < 2.5f
                &&
                (
                    (reverseParking && (dir > 55 && dir < 114 || dir > 234 && dir < 303))
                    ||
                    (!reverseParking && (dir > 0 && dir < 25 || dir > 140 && dir < 202 || dir > 334 && dir <= 365))
                )
                )
            {
                //The car entered the checkpoint
                other.enabled = false;
                // Sets the base from the model name in the texture, e.g. Car3 gives 20 and Car4
                // gives 14.
                short multiplier = 16;
                int score = 0;
                float earningCoins = 0f;
                string rank = string.Empty;
                String tex_name = cf.followTransform.FindChild("Body").gameObject.renderer.material.GetTexture("_MainTex").name;
                switch (tex_name.Substring(3, 4))
                {
                    case "Car1":
                        break;
                    case "Car2":
                        multiplier += 1;
                        break;
                    case "Car3":
                        multiplier += 4;
                        break;
                    case "Car4":
                        multiplier -= 2;
                        break;
                }
                

                // distance %
                float hscorePerMaxDistance = multiplier * parkingDistance / 200f;
                // Example for Car1: distance 50 gives 16 × 50 / 200 = 4. Then 3 s gives 75, adding
                // 1125 points and 1.5 coins. The value is clamped to 0–123.
                float timeCost = Mathf.Clamp(parkingTime * 100f / hscorePerMaxDistance, 0f, 123f);
                score += (int)(timeCost * 1500 / 100);  // scorePerDCost
                earningCoins += timeCost * 2 / 100;

                // carlife 100 adds 1900 points and 2 coins.
                float lifeCost = Game.carlife;

                score += (int)(lifeCost * 1900 / 100);  // scorePerLifeCost
                earningCoins += lifeCost * 2 / 100;

                //angle %
                float angleCost = 0f;
                float midAngle = 1f;
                float angleResult = 0f;
                float minAngle = 0f;
                float maxAngle = 0f;
                // Reverse and forward parking use whichever band matched.
                if (reverseParking && dir > 55 && dir < 114)
                {
                    minAngle = 55f;
                    maxAngle = 114f;
                }
                else if (reverseParking)
                {
                    minAngle = 234f;
                    maxAngle = 303f;
                }
                else if (dir < 25 && dir > 0)
                {
                    minAngle = 0f;
                    maxAngle = 25f;
                }
                else if (dir > 140 && dir < 202)
                {
                    minAngle = 140f;
                    maxAngle = 202f;
                }
                else if (dir > 334 && dir <= 365)
                {
                    minAngle = 334f;
                    maxAngle = 365f;
                }

                // Example: dir 10 in the 0–25 band gives a midpoint of 12.5. 10 is below it, so
                // angleResult is 10 and angleCost is 80, adding 1600 points and 3.2 coins.
                midAngle = (minAngle + maxAngle) / 2f;

                if (dir < midAngle)
                {
                    angleResult = dir - minAngle;
                }
                else if (dir > midAngle)
                {
                    angleResult = maxAngle - dir;
                }

                angleCost = angleResult * 100f / (midAngle - minAngle);

                score += (int)(angleCost * 2000 / 100);  // scorePerRCost
                earningCoins += angleCost * 4 / 100;

                // Scores above 5500 are raised to 6000. Scores in the lowest rank are raised to at
                // least 500.
                if (score > 5500)
                {
                    score = 6000;
                    rank = "perfect";
                }
                else if (score > 5000)
                {
                    rank = "excellent";
                }
                else if (score > 4500)
                {
                    rank = "very_good";
                }
                else
                {
                    if (score < 500)
                    {
                        score = 500;
                    }
                    rank = "good";
                }

                // Coins are truncated, then clamped to 2–7.
                int earningCoinsInt = Mathf.Clamp((int)earningCoins, 2, 7);


                GameObject.Find("parking").GetComponent<Parking>().OnReceiveNewScore(rank, earningCoinsInt, score);

                // Stops the car. adquireNewPosition then starts the tween that ends in
                // onCarParked.
                other.transform.root.SendMessage("setActive", false);
                adquireNewPosition();
            }
        }
    }
}
