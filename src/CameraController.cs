/*
 * Follows the target's x position and stays 22.5 units above it. The camera's z is set by the
 * target's height above the ground, which also sets global gravity.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class CameraController : MonoBehaviour {
	public GameObject follow;
	private Transform target;
	private Transform me;
	public float at ;
	
	public float camMin = 32;
	public float camMax = 64;
	public float camFactor = 5;
	public float camSpeed = 5;

	private AdsScript advert;
	// Use this for initialization
	void Start () {
		target = follow.transform;
		me = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Camera and gravity stay frozen while an ad is showing.
		if (Advertisement.isShowing) {
			return;
		}
		else {
			float a = 0f;
			float alt;
			Ray ray = new Ray(target.position, -Vector3.up);
			RaycastHit hit;
			
			Physics.gravity = new Vector3(0, -9.8F, 0);
			if (Physics.Raycast(ray, out hit)) {
				// Height is floored to one decimal, so 2.37 becomes 2.3. Above 1.5, gravity is
				// quartered to -2.45.
				alt = Mathf.Floor (hit.distance * 10) / 10;
				if (alt > 1.5) {
					Physics.gravity = new Vector3(0, -9.8F/4, 0);
				}
				
				// With the defaults, a height of 2.3 gives 32 + 11.5 = 43.5, which becomes -43.5.
				a = camMin + camFactor * alt;
				if (a < camMin) {
					a = camMin;
				} 	
				if (a > camMax) {
					a = camMax;
				}
				a = -a;
				
				
				// The camera only moves once the gap exceeds 2, then moves at camSpeed per second
				// without overshooting.
				if(Mathf.Abs(a - at) > 2)
				{
					if (a > at) {
						at += camSpeed * Time.deltaTime;
						if(at > a) at = a;
					} else {
						at -= camSpeed * Time.deltaTime;
						if(at < a) at = a;
					}
				}
				me.position = new Vector3(target.position.x, target.position.y + 22.5f, at);
			}
		}
		
		
	}
}
