/*
 * Has no behaviour: both Unity callbacks are empty.
 */
using UnityEngine;
using Holoville.HOTween;

public class Door : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
