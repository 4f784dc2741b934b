/*
 * Holds this object at the x offset from follow measured in Start, keeping its own y and z.
 */
using UnityEngine;

public class WagonController : MonoBehaviour
{
	public GameObject follow;
	public int dist;
	
	private Transform target;
	private Transform me;
	private float dX0;
	
	void Start()
	{
		target = follow.transform;
		me = transform;
		
		//distanziazione vagone

		dX0 = me.position.x - target.position.x;
	}
	
	void Update()
	{
		me.position = new Vector3(target.position.x + dX0, me.position.y, me.position.z);
	}
}
