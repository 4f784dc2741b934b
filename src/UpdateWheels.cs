/*
 * Copies one driven wheel's rotation onto two other wheels every frame so they turn in step with
 * it; Start caches all three transforms first.
 */
using UnityEngine;

public class UpdateWheels : MonoBehaviour 
{
	public GameObject trainWheel;
	public GameObject wheelFrontRight;
	public GameObject wheelRearRight;

	private Transform trainWheelT;
	private Transform wheelFrontRightT;
	private Transform wheelRearRightT;

	// Use this for initialization
	void Start () 
	{
		trainWheelT = trainWheel.transform;
		wheelFrontRightT = wheelFrontRight.transform;
		wheelRearRightT = wheelRearRight.transform;
	}
	
	// Update is called once per frame
	void Update() 
	{
		wheelFrontRightT.rotation = trainWheelT.rotation;
		wheelRearRightT.rotation = trainWheelT.rotation;
	}
}
