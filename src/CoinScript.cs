using UnityEngine;

public class CoinScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject != null) {
			// Spins the coin 30 degrees per second about its own z axis.
			gameObject.transform.Rotate(new Vector3(0f, 0f, 30f * Time.deltaTime),Space.Self);
		}
	}
}
