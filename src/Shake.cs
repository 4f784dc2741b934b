/*
 * Moves the object along a looping path around its starting position, up to 50 units in x and y,
 * while keeping its starting z. Once the gameplay script reports endOfLevel, elapsed time is
 * scaled by 10, so the motion runs ten times faster.
 */
using UnityEngine;

public class Shake : MonoBehaviour {
	
	private GameObject me;
	private Transform myT;
	private float t0;
	private float now;
	private float x0; 
	private float y0;
	private float z0;
	private GameObject seed;
	private GamePlayScript gameplayscript;
	 
	// Use this for initialization
	void Start () {
		
		var seed = GameObject.FindGameObjectWithTag("GameSeed");
		gameplayscript = seed.GetComponent<GamePlayScript>();
		
		t0 = Time.time;
		me = this.gameObject;
		myT = me.transform;
		
		x0 = myT.position.x;
		y0 = myT.position.y;
		z0 = myT.position.z;
 		
	}
	
	// Update is called once per frame
	void Update () {
		now = Time.time;
		
		var ix  = 0f;
		var iy = 0f;
		
		var divTime = (gameplayscript.endOfLevel)? ((now - t0) * 10.0f) : (now - t0);
	 	
		// x follows sin(t), and y follows sin(t/3)·cos(t), which traces a repeating figure rather
		// than a straight line.
		ix =  x0 + 50 * Mathf.Sin(divTime);
		iy = y0 + 50 * Mathf.Sin(divTime / 3) * Mathf.Cos(divTime);
		
		me.transform.position = new Vector3(
		 ix,
		 iy,
		 z0
		);
		
	}
}
