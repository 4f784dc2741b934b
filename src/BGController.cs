using UnityEngine;

/// <summary>
/// Parallax: the background moves at 99% of the target's x speed, so it drifts back slowly as the
/// train advances.
/// </summary>
public class BGController : MonoBehaviour {
	public GameObject follow;
	private Transform target;
	private Transform me;
	private float pX0;
	
	// Use this for initialization
	void Start () {
		target = follow.transform;
		me = transform;
		pX0 = me.position.x;

	}
	
	// Update is called once per frame
	void Update () {
		// Example: with pX0 = 5 and target x = 100, the background sits at x = 104.
		me.position = new Vector3(pX0+target.position.x*0.99f, me.position.y, me.position.z);
	}
}
