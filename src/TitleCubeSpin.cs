using UnityEngine;

public class TitleCubeSpin : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}


	// Update is called once per frame
	void Update () {
		// Scaling by deltaTime makes the spin 20 and 10 degrees per second whatever the frame
		// rate.
		transform.RotateAround(transform.position,Vector3.up,20*Time.deltaTime);
		transform.RotateAround(transform.position,Vector3.forward,10*Time.deltaTime);
	}
}
