/*
 * Keeps the arrow floating at height 6.6 over the player car and, once a target is set, aims it at
 * that target. Checkpoint sets both through the setters, and a null value skips that step.
 */
using UnityEngine;

public class ArrowNextDestiny : MonoBehaviour {

	Transform target;
	
	public Transform player;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if( player != null )
		{
			transform.position = new Vector3( player.position.x, 6.6f, player.position.z );
		}

		if( target != null )
		{
			transform.LookAt( target.position );
            transform.Rotate(60f, 180f, 180f);
        }
	}

	public void UpdateTarget( Transform newTarget )
	{
		target = newTarget;
	}

    public void UpdatePlayer(Transform newPlayer)
    {
        player = newPlayer;
    }
}
