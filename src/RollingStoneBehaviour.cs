/*
 * Places a stone at an offset from a given point, holds it at the depth it had when Start ran, and
 * destroys it when it touches an object tagged RollingStonePoint.
 */
using UnityEngine;

public class RollingStoneBehaviour : MonoBehaviour{

	private GamePlayScript gameplayscript;
	private float z;
	private GameObject stonepoint;
	
	// Use this for initialization
	void Start () {
		gameplayscript = GameObject.FindGameObjectWithTag("GameSeed").GetComponent<GamePlayScript>();
		z = gameObject.transform.position.z;
		gameObject.transform.localScale = gameObject.transform.localScale * 1.5f;
	}
	
	// Update is called once per frame
	void Update () {
		if(gameObject != null)
		{
			// Only z is overwritten each frame, so x and y movement from elsewhere is kept.
			gameObject.transform.position = new Vector3(gameObject.transform.position.x,gameObject.transform.position.y,z);
		}
	}
	
	public void Initialize(GameObject stonePoint)
	{
		stonepoint = stonePoint;
		// The offset is +210 in x and +90 in y. If this runs before Start, z is still 0.
		gameObject.transform.position = new Vector3(stonepoint.transform.position.x + 210,stonepoint.transform.position.y + 90,z);
	}
	
	void OnTriggerEnter(Collider collider)
	{
		switch(collider.tag)
		{
		case "RollingStonePoint" :
			Destroy(gameObject);
			break;
		}
	} 
}
