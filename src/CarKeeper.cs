/*
 * Drives a player car each frame while GamePlayScript allows play. It reads the coal level to
 * scale drive and jump forces, and casts a ray down from each of two wheel meshes to measure
 * ground distance. That distance, the pull-down input and the pitch angle then decide the gravity
 * for the frame, whether the car is driven forward and whether sparks show. The car's z position
 * is pinned and its pitch is clamped and written back. Keyboard handlers and public methods set
 * the accelerating and pullingDown flags that the next Update reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarKeeper : MonoBehaviour {

	public bool useAccelerometer=false;

	public GameObject sparks1,sparks2,sparks3;
	public GameObject wagon1,wagon2;

	public GameObject WheelMeshFR;
	public GameObject WheelMeshRR;

	private bool frontGrounded;
	private bool rearGrounded;
	private bool allGrounded;
	private bool oneAxisGrounded;
	private bool noAxisGrounded;
	private bool pullingDown;
	private bool pullDownKey;
	private bool accelerating;
	/// <summary>
	/// Start multiplies this into the heavy gravity once, so changing it later has no effect.
	/// </summary>
	public float pullDownStrength=10.0f;
	public float strength = 10000.0f;
	public Vector3 jumpVector;
	public Vector3 jumpVector2;
	public float jumpStrength = 10000.0f;
	public float angleRecoverySpeed = 30.0f;
	public float coalPerJump = 5.0f;
	public float wagonDist = 5.0f;
	private Transform wT1,wT2;

	private GameObject me;
	private Transform myT;
	private Rigidbody myRB;

	private float pX0,pY0,pZ0;
	private float lastPY;
	private Vector3 posIni;
	private Quaternion rotIni;

	private bool flagGrounded;
	private float distanceToGround;
	private float angle;

	private bool anglePullable;
	private bool angleClimbing;
	private bool angleJumpable;
	private bool isFallingDown;

	private bool showSparks;

	private Vector3 gravity_normal;
	private Vector3 gravity_medium;
	private Vector3 gravity_heavy;
	private float gravity_ph;
	private float gravity_normal_ph;
	private float gravity_medium_ph;
	private float gravity_heavy_ph;

	private AudioSource steamFX;
	private AudioSource steamFX_fast;
	private AudioSource steamFX_fast_plus;
	private AudioSource jumpSound;
	private AudioSource landSound;
	private AudioSource landSound_short;
	private int sfxType;
	private bool isFlying;
	private bool isFlying_short;

	private AudioSource[] audios = new AudioSource[6];

	private int accelFrames;
	private int noAccelFrames;
	private bool accelWasOn;

	private GamePlayScript gameplayscript;

	private float curCoal;

	private float coalMult;
	private float coalMult2;

	// Use this for initialization
	void Start () {

		GameObject seed = GameObject.FindGameObjectWithTag ("GameSeed");
		gameplayscript = seed.GetComponent<GamePlayScript> ();

		gravity_normal = new Vector3 (0.0f, -9.86f, 0.0f);
		gravity_medium = new Vector3 (0.0f, -9.86f * 3.5f, 0.0f);
		gravity_heavy = new Vector3 (0.0f, -9.86f * pullDownStrength, 0.0f);

		gravity_normal_ph = 9.86f;
		gravity_medium_ph = 9.86f * 3.5f;
		gravity_heavy_ph = 9.86f * pullDownStrength;

		me = this.gameObject;
		myT = me.transform;
		myRB = GetComponent<Rigidbody>();
		// These overwrite any inspector values. jumpVector2 points equally up and along world z,
		// so its length is about 1.41 times jumpStrength.
		jumpVector = jumpStrength * Vector3.up;
		jumpVector2 = jumpStrength * new Vector3 (0.0f, 1.0f, 1.0f);

		wT1 = wagon1.transform;
		wT2 = wagon2.transform;

		audios = this.gameObject.GetComponents<AudioSource>();

		accelFrames = 0;
		noAccelFrames = 0;
		lastPY = 0.0f;
		accelWasOn = false;

		pX0 = myT.position.x;
		pY0 = myT.position.y;
		// pZ0 is always 5, not the starting z, because Update pins the car to this depth every
		// frame.
		pZ0 = 5.0f;

		posIni = myT.position;
		rotIni = myT.rotation;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!gameplayscript.CanPlay)
			return;

		//coal check
		curCoal = gameplayscript.getCoal ();
		// When coal is below 0.5, the drive force drops to a third and jump force drops to 90%.
		if (curCoal >= 0.5f) {
			coalMult = 1.0f;
			coalMult2 = 1.0f;
		} else {
			coalMult = 0.33333f;
			coalMult2 = 0.90f;
		}			

		float pX = myT.position.x;
		float pY = myT.position.y;
		float pZ = myT.position.z;

		angle = myT.eulerAngles.x;
		// eulerAngles.x lies in [0,360), so an upward nose tilt appears as values near 360.
		// Climbing means 300 to 350.
		anglePullable = (angle >= 315 || angle <= 225);
		angleClimbing = (angle >= 300 && angle <= 350);
		angleJumpable = (angle >= 350 || angle <= 10);

		// lastPY starts at 0, so on the first frame a car below y=0 counts as falling.
		if (pY >= lastPY)
			isFallingDown = false;
		else
			isFallingDown = true;
		lastPY = pY;

		// 1000 stays when the ray hits nothing within 50 units, so a wheel over a gap pushes the
		// average above 500.
		float distFR=1000, distRR=1000;
		Ray ray = new Ray (WheelMeshFR.transform.position, -Vector3.up);
		RaycastHit info;
		if (Physics.Raycast (ray, out info, 50.0f)) {
			distFR = info.distance;
		}
		Ray ray2 = new Ray (WheelMeshRR.transform.position, -Vector3.up);
		RaycastHit info2;
		if (Physics.Raycast (ray2, out info2, 50.0f)) {
			distRR = info2.distance;
		}
		distanceToGround = (distFR + distRR) / 2.0f;

		frontGrounded = (distFR <= 1.25f);
		rearGrounded = (distRR <= 1.25f);
		allGrounded = frontGrounded && rearGrounded;
		noAxisGrounded = !(frontGrounded || rearGrounded);
		// True when exactly one wheel is within 1.25.
		oneAxisGrounded = !(frontGrounded == rearGrounded);
			
		bool pulling = false;

		// In accelerometer mode only the magnitude is chosen here, and Physics.gravity is set at
		// the end of Update.
		if (useAccelerometer) {
			gravity_ph = gravity_normal_ph;
		} else {
			Physics.gravity = gravity_normal;
			gravity_ph = gravity_normal_ph;
		}

		// Medium gravity below runs later and overrides this whenever one wheel is grounded. For
		// example, wheel distances 1.0 and 2.5 average 1.75, so pulling starts, but medium gravity
		// wins.
		if (pullingDown && anglePullable && distanceToGround > 1.5f) {
			pulling = true;

			if (useAccelerometer) {
				gravity_ph = gravity_heavy_ph;
			} else {
				Physics.gravity = gravity_heavy;
			}
			// This eases the pitch toward level. Example: at 330 with a speed of 30 and deltaTime
			// 0.02, the angle becomes 330.6. Angles from 90 to 270 are left alone.
			if (angle >= 270) {
				angle += angleRecoverySpeed * Time.deltaTime;
				if (angle > 360)
					angle = 360;
			} else {
				if (angle < 90) {
					angle -= angleRecoverySpeed * Time.deltaTime;
				}
				if (angle < 0)
					angle = 0;
			}
		} 

		if (oneAxisGrounded) {
			if (useAccelerometer) {
				gravity_ph = gravity_medium_ph;
			} else {
				Physics.gravity = gravity_medium;
			}
		}

		if (Input.GetKeyDown (KeyCode.UpArrow)) {
			startAccelerating ();
		}
		if (Input.GetKeyUp (KeyCode.UpArrow)) {
			stopAccelerating ();
		}

		showSparks = false;
		// Force is applied along the car's own forward axis, and only on a climbing pitch near the
		// ground.
		if (distanceToGround <= 2.0f && accelerating && angleClimbing) {
			myRB.AddRelativeForce (coalMult * strength * Vector3.forward);
			showSparks = true;
		}
		if (showSparks) {
			sparks1.SetActive (true);
			sparks2.SetActive (true);
			sparks3.SetActive (true);
		} else {
			sparks1.SetActive (false);
			sparks2.SetActive (false);
			sparks3.SetActive (false);
		}

		trainAudio ();

		// Uses hysteresis: 2.5 sets short flight, 7.5 sets full flight, and only 1.5 or less
		// clears both flags.
		if (distanceToGround <= 1.5f) {
			isFlying = false;
			isFlying_short = false;
		}
		if (!isFlying && distanceToGround >= 2.5f) {
			isFlying_short = true;
		}
		if (distanceToGround >= 7.5f) {
			isFlying = true;
			isFlying_short = false;
		}


		if (Input.GetKeyDown (KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
			startPullDown ();
		if (Input.GetKeyUp (KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.LeftArrow))
			stopPullDown ();

		// Limits pitch to 60 nose-down and 300 nose-up. 180 itself becomes 60.
		if (angle >= 60 && angle <= 180) {
			angle = 60;
		}
		if (angle <= 300 && angle >=180) {
			angle = 300;
		}
		// While both wheels are 4 or more above ground and the car is dropping, the pitch eases
		// toward 15 or 345. Example: 35 with deltaTime 0.02 loses 20*2.5*0.02 = 1, giving 34.
		if (distFR >= 4.0f && distRR >= 4.0f && isFallingDown) {
			if (angle >= 15.5f && angle < 90) {
				angle -= ((angle - 15.0f) * 2.5f) * Time.deltaTime;
			}
			if (angle >= 180 && angle < 270+75.5f) {
				angle += ((270+75.0f - angle) * 2.5f) * Time.deltaTime;
			}
		}

		myT.position = new Vector3 (pX, pY, pZ0);
		myT.rotation = Quaternion.Euler (angle, 90, 0);

		if (useAccelerometer) {
			// Example: accelX 0.35 under normal gravity gives gravity (0.986, -9.86, 0). Tilts
			// below 0.1, including all leftward ones, give straight-down gravity.
			float accelX = Input.acceleration.normalized.x;
			if (accelX >= 0.1f) {
				Physics.gravity = gravity_ph * new Vector3 (accelX / 3.5f, -1.0f, 0.0f);
			} else {
				Physics.gravity = gravity_ph * new Vector3 (0.0f, -1.0f, 0.0f);
			}
		}
	}

	/// <summary>
	/// The final value is 3 when accelerating, 2 when climbing, and 1 otherwise.
	/// </summary>
	public void trainAudio() {
		if (sfxType != 2) {
			sfxType = 2;
		}
		if (accelerating) {
			if (sfxType != 3) {
				sfxType = 3;
			}
		} else if (angleClimbing) {
			if (sfxType != 2) {
				sfxType = 2;
			}
		} else if (sfxType != 1) {
			sfxType = 1;
		}
	}
	/// <summary>
	/// Phases 1 to 3 map to jump start, landing and short landing clips. Any other value plays
	/// nothing.
	/// </summary>
	private void playJumpingSound(int soundPhase) {
		switch (soundPhase) {
		case 1:
			gameplayscript.AudHolder.Play ("jumpstart");
			break;
		case 2:
			gameplayscript.AudHolder.Play ("landing");
			break;
		case 3:
			gameplayscript.AudHolder.Play ("landing_short");
			break;
		}
	}

	public void startAccelerating() {
		accelerating = true;
		gameplayscript.accel (true);
	}
	public void stopAccelerating() {
		accelerating = false;
		gameplayscript.accel (false);
	}

	/// <summary>
	/// Within 2 of the ground this spends coal and jumps, forward and up on a climb. Higher up, it
	/// instead sets pullingDown for Update.
	/// </summary>
	public void startPullDown() {
		if (distanceToGround <= 2.0f) {
			gameplayscript.spendCoal (coalPerJump);
			if (angleClimbing)
				myRB.AddForce (coalMult2*jumpVector2);
			else
				myRB.AddForce (coalMult2*jumpVector);
		} else {
			pullingDown = true;
		}
	}
	public void stopPullDown() {
		pullingDown = false;
	}

	/// <summary>
	/// Resets lastPY so falling detection restarts cleanly from the initial pose.
	/// </summary>
	public void restartGame(){
		lastPY = 0.0f;
		myT.position = posIni;
		myT.rotation = rotIni;
	}
}
