/*
 * Moves its object upward by speedUp units per second, scaled by Time.deltaTime so the speed does
 * not depend on frame rate.
 */
using UnityEngine;

public class pontFloat : MonoBehaviour
{
	public float lifeSpan;
	public float speedUp;
	public float speedAlpha;
		
	private GameObject me;
	private Transform my_t;
	private float alpha;

	void Start () 
	{
		me = gameObject;
		my_t = me.transform;

		alpha = 1;
	}
	
	void Update()
	{
		alpha -= speedAlpha * Time.deltaTime;
		
		my_t.Translate(speedUp * Time.deltaTime * Vector3.up);
	}
}
