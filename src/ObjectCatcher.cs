using UnityEngine;

/// <summary>
/// Debug overlay with a name text field and a Catch Code button drawn through the immediate-mode
/// GUI.
/// </summary>
public class ObjectCatcher : MonoBehaviour 
{
	private byte[] myObj;
	private bool button;
	private string objName;
	
	Rect txtObjectName;
	Rect btnCatch;
	
	// Use this for initialization
	void Start ()
	{
		this.myObj = null;
		this.button = false;
		
		txtObjectName = new Rect(10,400,200,20);
		btnCatch = new Rect(220,400,80,20);
		
		objName = string.Empty;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// OnGUI sets the flag on a click and it is cleared once printed, so this prints once per press.
		if(button)
		{
			print(objName + "  Apertou o botão");
			button = false;
		}
	
	}
	
	void OnGUI()
	{
		objName = GUI.TextArea(txtObjectName,objName);		
		
		button |= GUI.Button(btnCatch,"Catch Code");
		
	}
	
	public void GetBinary()
	{
		GameObject buyObject = GameObject.Find(objName);
	}
}
