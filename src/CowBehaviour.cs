/*
 * Runs a cow's reaction as a state machine keyed by Action: 1 sleeping, 2 looking aside, 3
 * frightened, 4 walking away, and 5 rising as an angel, which nothing in this class sets. Horn
 * wakes a sleeping cow when the player's horn sounds within avoidDist. LookSide and Avoid advance
 * the state once the current clip passes 80% of its length. Each Update first picks the clip name
 * and runs the state steps, then replays the clip. Finishing the walk or dying stops further
 * motion through the finish flag or by destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CowBehaviour : MonoBehaviour {
	public int Action { get; set; }
	public bool PlayHorn{
		get{ 
			return gameplayscript.PlayHorn;
		}
	}
	private BoxCollider collider;
	public bool ColliderOn {
		get{ 
			return collider.enabled;
		}
		set{ 
			collider.enabled = value;
		}
	}

	public float avoidDist;
	private MeshRenderer wingR; 	//CowWingR
	private MeshRenderer wingL; 	//CowWingL
	private MeshRenderer halo; 		//CowHalo

	private Animation anim;

	private Vector3 walk;
	private Vector3 fly;
	ShaderTools shad;

	private string aName;
	private float duration;
	private float startZ;
	GameObject player;
	GamePlayScript gameplayscript;
	bool finish;

	AudioHolder audioholder;
	private bool alreadyMoo;
	// Use this for initialization
	void Start () {
		// Turns the model upright and later scales it by 1.3. Both happen once, so restarting the
		// component would compound them.
		gameObject.transform.Rotate(new Vector3(-270f, 0f, 0f));
		Action = 1;
		player = GameObject.FindGameObjectWithTag ("Player");
		shad = new ShaderTools (gameObject, true, true);

		Transform M_wingR = SearchInChildren ("CowWingR", transform);
		Transform M_wingL = SearchInChildren ("CowWingL", transform);
		Transform M_halo = SearchInChildren ("CowHalo", transform);
		wingR = M_wingR.GetComponent <MeshRenderer> ();
		wingL = M_wingL.GetComponent <MeshRenderer> ();
		halo = M_halo.GetComponent <MeshRenderer> ();

		Angel = false;

		anim = gameObject.GetComponent<Animation> ();

		walk = new Vector3 (0f, 0f, -17f);
		fly = new Vector3 (0f, 6f, 0f);

		aName = "CowSleep";
		duration = 2f;

		startZ = gameObject.transform.position.z;

		anim.Play (aName);

		// The collider is expected on the third child.
		collider = transform.GetChild (2).GetComponent<BoxCollider> ();
		gameplayscript = GameObject.FindGameObjectWithTag ("GameSeed").GetComponent <GamePlayScript>();
		finish = false;
		gameObject.transform.localScale = gameObject.transform.localScale * 1.3f;

		GameObject ah = GameObject.FindGameObjectWithTag ("AudioHolder");
		audioholder = ah.GetComponent<AudioHolder> ();
		alreadyMoo = false;
	}

	// Update is called once per frame
	void Update () {
		if (gameObject != null) {
			SelectAnimation ();
			LookSide ();
			Avoid ();
			Die ();
			Horn ();

			PlayAnimation ();
		}
	}

	public bool Angel{
		set{
			if (wingR != null && wingL != null && halo != null) {
				wingR.enabled = value;
				wingL.enabled = value;
				halo.enabled = value;
			}
		}
	}

	/// <summary>
	/// Searches depth-first, checking the node itself before its children. It returns the first
	/// match, or null when no node matches.
	/// </summary>
	Transform Search(string name, Transform target) {
		if (target.name == name)
		{
			return target;
		}
		for (int i=0; i<target.childCount; ++i)
		{
			var result = Search (name, target.GetChild (i));
			if (result != null) 
				return result;
		}
		return null;
	}
	Transform SearchInChildren(string targetName, Transform origin) {
		return Search (targetName, origin);
	}

	void PlayAnimation(){
		if (gameObject != null && anim != null && aName != string.Empty && !finish) {
			anim.Play (aName);
		}
	}

	void SelectAnimation(){
		switch (Action) {
			case 1:
				aName = "CowSleep";
				break;
			case 2:
				aName = "CowLookSide";
				break;
			case 3:
				aName = "CowFear";
				anim.Play (aName);
				break;
			case 4:
				aName = "CowAvoid";
				break;
			case 5:
				Angel = true;
				aName = "CowAngel";
				Die();
				break;
		}
	}

	void LookSide(){
		if (Action == 2) {
			// Waits for 80% of the clip before moving on to the frightened state.
			if (anim [aName].time >= anim [aName].length * 0.8f) {
				Action = 3;
			} else {
				return;
			}
		}
	}

	void Avoid(){
		if (Action == 3) {
			// The moo restarts whenever it stops, for as long as the cow stays frightened.
			if (!audioholder.IsPlaying ("moo")) {
				audioholder.Play ("moo");
			}
			if (anim [aName].time >= anim [aName].length * 0.8f) {
				Action = 4;
			} else {
				return;
			}
		} 

		if (Action == 4) {
			// Walks until the cow is 9 units past its starting z. It then plays the finish clip
			// and sets finish, which stops PlayAnimation from replaying clips.
			if (gameObject.transform.position.z < startZ + 9f) {
				gameObject.transform.Translate (walk * Time.deltaTime);
			} else {
				aName = "CowFinish"; 
				anim.Play (aName);
				finish = true;
			}
		}
	}

	void Die(){
		if (Action == 5) {
			// alreadyMoo keeps the destroy coroutine from being started more than once.
			if (!audioholder.IsPlaying ("moo") && !alreadyMoo) {
				audioholder.Play ("moo");
				StartCoroutine (DropMe ());
			}
			// Each call lowers the alpha by deltaTime/duration and lifts the cow along fly.
			shad.IncreaseDecreaseAlpha (Time.deltaTime / duration * -1f);
			gameObject.transform.Translate (fly * Time.deltaTime);
		}
	}

	IEnumerator DropMe(){
		alreadyMoo = true;
		yield return new WaitForSeconds (5.0f);
		Destroy (gameObject);
	}

	void Horn(){
		float dist = Vector3.Distance (gameObject.transform.position, player.transform.position);
		if (PlayHorn && Action == 1 && dist <= avoidDist) {
			Action = 2;
		}
	}
}
