using UnityEngine;

/// <summary>
/// Component with empty Start and Update; it does nothing at run time.
/// </summary>
public class Pulldown : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
