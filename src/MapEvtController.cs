/*
 * Hides its own renderer and reacts only to the first trigger entry. It calls the GamePlayScript
 * on the GameSeed-tagged object to process the map, or to finish the stage when the object's name
 * contains endStg_.
 */
using UnityEngine;
public class MapEvtController : MonoBehaviour {
	private GamePlayScript gameplayscript;
    private bool alreadyColided = false;
	// Use this for initialization
	void Start () {
		gameplayscript	= GameObject.FindGameObjectWithTag("GameSeed").GetComponent<GamePlayScript>();
        alreadyColided = false;

        this.gameObject.GetComponent<Renderer>().enabled = false;

	}
	// Update is called once per frame
	void Update () {
	}
	void OnTriggerEnter(Collider collider){
        if (!alreadyColided) {
            alreadyColided = true;

            if (gameObject.name.Contains("endStg_") == false) {
                gameplayscript.ProccessMap();
            }
            else {
                gameplayscript.FinishStage();
            }
        }
	}
}
