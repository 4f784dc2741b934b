/*
 * A MonoBehaviour with a private tile array whose Start and Update are empty.
 */
using UnityEngine;

public class GameLogic : MonoBehaviour {
	GameObject[] tiles;

	void Start () {
	}

	void Update () {
	
	}
}
