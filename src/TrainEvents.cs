/*
 * Reacts to trigger contacts by switching on the other collider's tag. Pickups change score,
 * counters, coal or sound and spawn short-lived popups and effects; a hole ends play; a cow costs
 * score; a rolling-stone point spawns a stone from the stage loader's list. Start caches the
 * gameplay script (found by the "GameSeed" tag), the train's transform and rigidbody and the popup
 * prefabs, which the handler then uses.
 */
using UnityEngine;
using System.Globalization;

public class TrainEvents : MonoBehaviour
{

	public GameObject train;
	/// <summary>
	/// Scales the fixed vector (-200, 25, 0) pushed on the train after a Stone contact; at 1000
	/// that is (-200000, 25000, 0) in the train's local axes.
	/// </summary>
	public float stoneForce = 1000;

	public GameObject coinEffect;
	public GameObject starEffect;
	public GameObject charcoalPileEffect;
	public GameObject mailBagEffect;
	public GameObject damageEffect;

	/// <summary>
	/// Seconds each points popup (p1, p10, p50, m100) lives before it is destroyed.
	/// </summary>
	public float pointsLifeSpan = 1;


	private Transform train_t;
	private Rigidbody trb;

	private GamePlayScript gameplayscript;
	private AudioHolder audioholder;

	private GameObject p1, p10, p50, m100;

	void Start ()
	{ 
		GameObject gs = GameObject.FindGameObjectWithTag ("GameSeed");
		gameplayscript = gs.GetComponent<GamePlayScript> ();

		train_t = train.transform;
		trb = train.GetComponent<Rigidbody> ();

		p1 = Resources.Load ("Prefabs/p1") as GameObject;
		p10 = Resources.Load ("Prefabs/p10") as GameObject;
		p50 = Resources.Load ("Prefabs/p50") as GameObject;
		m100 = Resources.Load ("Prefabs/m100") as GameObject;

		audioholder = GameObject.FindGameObjectWithTag ("AudioHolder").GetComponent<AudioHolder> ();
	}

	void Update ()
	{
	}

	void OnTriggerEnter (Collider collider)
	{
		int score = 0;
		int badscore = 0;
		// Only when extends is set is the touched object destroyed and the effect spawned;
		// relative moves that effect to the train's position.
		bool extends = false;
		bool relative = false;
		// Effect lifetime; stars and mailbags raise it to 3.5 seconds.
		float gameObjectLifeSpan = 1.25f;
		GameObject effectGameObject = null;

		switch (collider.gameObject.tag) {
		case "Ground":
			break;

		case "Coin":
			score = 1;
			extends = true;
			gameplayscript.AudHolder.Play ("coin");
			effectGameObject = coinEffect;
			Destroy (Instantiate (p1, collider.transform.position, Quaternion.identity), pointsLifeSpan);
			break;
		case "Star":
			score = 50;
			extends = true;
			gameObjectLifeSpan = 3.5f;
			gameplayscript.stars++;
			gameplayscript.AudHolder.Play ("star");
			effectGameObject = starEffect;
			Destroy (Instantiate (p50, collider.transform.position, Quaternion.identity), pointsLifeSpan);
			break;
		case "CharcoalPile":
			score = 0;
			extends = true;
			gameplayscript.AudHolder.Play ("charcoal");
			gameplayscript.addCoal (100);
			effectGameObject = charcoalPileEffect;
			break;
		case "MailBag":
			score = 10;
			extends = true;
			gameObjectLifeSpan = 3.5f;
			gameplayscript.mailbags++;
			gameplayscript.AudHolder.Play ("mailbag");
			effectGameObject = mailBagEffect;
			Destroy (Instantiate (p10, collider.transform.position, Quaternion.identity), pointsLifeSpan);
			break;
		case "HoleBottom":
			gameplayscript.CanPlay = false;
			gameplayscript.Lost = true;
			break;
		case "Stone":
			print ("Colidiu com a pedra");
			break;
		case "Balloon":
			score = 0;
			// Halves the score, rounding half up: 7 becomes floor(0.5 + 3.5) = 4, 6 becomes
			// floor(0.5 + 3) = 3. It is set directly, so score stays 0 and addToScore is skipped.
			gameplayscript.score = Mathf.FloorToInt ((0.5f + (((float)gameplayscript.score) / 2)));
			extends = false;
			relative = true;
			break;
		case "Cow":
			badscore = 100;
			CowBehaviour cowBehav = collider.GetComponentInParent<CowBehaviour> ();
			cowBehav.Action = 5;
			cowBehav.ColliderOn = false;
			Destroy (Instantiate (m100, collider.transform.position, Quaternion.identity), pointsLifeSpan);
			break;
		case "RollingStonePoint":
			// The part after the last underscore links this point to a map line; a point ending
			// "_3" matches "OBST_DYNA_RollingStone_A_3;", and the trailing semicolon keeps it from
			// matching "_30". If several lines match, the last wins.
			string[] goName = collider.gameObject.name.Split ('_');
			string goNum = goName [goName.Length - 1];
			string[] foundItem = null;
			foreach (string s in gameplayscript.StgLdr.ListRollingStones) {
				if (s.Contains ("OBST_DYNA_RollingStone_A" + "_" + goNum + ";")) {
					foundItem = s.Split (';');
				}
			}
			// The line needs a name plus x, y and z; the new stone is placed there and given the
			// point object.
			if (foundItem != null && foundItem.Length >= 4) {
				Object obj = Resources.Load ("Prefabs/Obstacles/prf_RollingStone_A");
				float x = (float.Parse (foundItem [1], CultureInfo.InvariantCulture));
				float y = (float.Parse (foundItem [2], CultureInfo.InvariantCulture));
				float z = (float.Parse (foundItem [3], CultureInfo.InvariantCulture));
				GameObject go = Instantiate (obj) as GameObject;
				go.transform.position = new Vector3 (x, y, z);
				go.name = "prf_Rolling_Stone_A_" + goNum;
				go.GetComponent<RollingStoneBehaviour> ().Initialize (collider.gameObject);
			}
			break;
		}



		if (score > 0) {
			gameplayscript.addToScore (score);
		}

		// Passed negated, so a cow takes 100 off the score.
		if (badscore > 0) {
			gameplayscript.addToScore (-badscore);
		}

		if (extends) {
			float c_x, c_y, c_z;
			if (relative) {
				c_x = train_t.position.x;
				c_y = train_t.position.y;
				c_z = train_t.position.z;
			} else {
				c_x = collider.transform.position.x;
				c_y = collider.transform.position.y;
				c_z = collider.transform.position.z;
			}
			GameObject.Destroy (collider.gameObject);

			if (effectGameObject != null) {
				GameObject go = GameObject.Instantiate (effectGameObject);
				go.transform.position = new Vector3 (c_x, c_y, c_z);
				GameObject.Destroy (go, gameObjectLifeSpan);
			}
		}

		// The tag is read again here; Stone does not set extends, so its collider still exists.
		if (collider.gameObject.tag == "Stone") {
			trb.AddRelativeForce (stoneForce * new Vector3 (-200, 25, 0));
		}
	}
}
