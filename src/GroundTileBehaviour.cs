/*
 * Builds hidden physics for a ground tile from marker children. GetPoints collects, in child
 * order, the children whose names start with COLL and takes the mesh from one starting with MESH.
 * CreateColliders then joins each pair of consecutive points with a hidden solid cube and a hidden
 * trigger cube tagged Ground. Both cubes are parented under the first point of the pair.
 * ConfigurateCollider sizes and places the two cubes from the gap between the points, and Size
 * reports the mesh depth.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundTileBehaviour{
    /// <summary>
    /// Marker transforms in child order; each consecutive pair defines one segment.
    /// </summary>
    private Transform[] points = null;

	private delegate void UpdateDelegate ();

	protected GameObject[] groundColliders = null;
	protected GameObject[] triggers = null;

	private GameObject gameObject= null;

	protected Mesh mesh;

	protected Vector3[] pointsInitialPositions = null;
	protected float width;
	
	protected float variationUnit = 0;

	#region "------ROUTINES------"
	public float Size{
		get{
			// Reads the mesh found by GetPoints, so it needs CreateColliders to have run first.
			return this.mesh.bounds.size.z;
		}
	}
	/// <summary>
	/// Only children of an "Untagged" tile are scanned.
	/// </summary>
	protected void GetPoints(){
		List<Transform> list = new List<Transform>(0);
		
		for(int i = 0; i < gameObject.transform.childCount; i ++){
			if(gameObject.tag == "Untagged"){
					if(gameObject.transform.GetChild(i).name.StartsWith("COLL") )
						list.Add(gameObject.transform.GetChild (i));
				if(gameObject.transform.GetChild(i).name.StartsWith("MESH") )
					this.mesh = gameObject.transform.GetChild(i).GetComponent<MeshFilter>().mesh;

			}
		}
		// With no matching children, points is an empty array and CreateColliders builds nothing.
		this.points = list.ToArray();
	}

	protected virtual void ConfigurateCollider(int i){
		
		// Span and depth are both the gap between the two points less the 0.08 strip thickness set
		// in CreateColliders.
		float width = Vector3.Distance(this.points[i].position, this.points[i+1].position) -  this.width;
		float distance = Vector3.Distance(this.points[i].position, this.points[i+1].position) -  this.width;
		
        //Configuring Collider
        if (this.groundColliders[i] != null) { 
			
			Vector3 localscale = new Vector3(width, this.width, distance*2);
			
			this.groundColliders[i].transform.localScale = localscale;
			
			// Example: points 2 apart give width 1.92 and scale (1.92, 0.08, 3.84), which this
			// padding turns into (2.42, 0.58, 53.84).
			this.groundColliders[i].transform.localScale += new Vector3(0.5f,0.5f,50f);
			
			this.groundColliders[i].transform.position = this.points[i].position;
			this.groundColliders[i].transform.localRotation = this.points[i].rotation;
			
			// The cube starts at point i, whose local x axis faces point i+1 after the turn in
			// CreateColliders, so moving half the span along local x centres it between the
			// points.
			this.groundColliders[i].transform.Translate(new Vector3(width / 2, 0 ,0), Space.Self);
        }

        //Configuring Triggers 
        if (this.triggers[i] != null)
        {
            this.triggers[i].transform.rotation = this.groundColliders[i].transform.rotation;
            // The trigger keeps the collider's span and depth but is 80 times as thick.
            Vector3 localscale = new Vector3(width, this.width * 80, distance * 2);            
            
            this.triggers[i].transform.localScale = localscale;
            
            this.triggers[i].transform.position = this.points[i].position;
            this.triggers[i].transform.localRotation = this.points[i].rotation;
            // Neither cube has a parent yet, so copying the collider's local position puts the
            // trigger at the collider's world centre.
            this.triggers[i].transform.localPosition = this.groundColliders[i].transform.localPosition;
           
        }		
    }

	public virtual void CreateColliders(GameObject gameobject){
		this.gameObject = gameobject;
		GetPoints ();
		pointsInitialPositions = new Vector3[points.Length];
		this.width = 0.08f;

        bool isHole = this.gameObject.name.ToUpper().Contains("HOLE");

        if (this.points != null && this.points.Length > 0) {

			this.groundColliders = new GameObject[this.points.Length - 1];
			this.triggers = new GameObject[this.points.Length - 1];

            for (int i = 0; i < this.points.Length - 1; i++) {
				
				#region creating structures
				if(i < points.Length-1){
					// LookAt followed by a -90 turn about y makes point i's local x axis face
					// point i+1, which ConfigurateCollider relies on.
					points[i].LookAt(points[i+1], Vector3.up);
					points[i].Rotate(new Vector3(0,-90,0));

					this.groundColliders[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
					this.triggers[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);                   
				}
				#endregion

				#region GroundConfiguration
				ConfigurateCollider(i);

				#region ColliderConfiguration
				// Names count from 1, so the first segment of a tile named T gives collider_T1.
				this.groundColliders[i].name = "collider_" + gameObject.name + (i+1).ToString();
				Renderer rend = groundColliders[i].GetComponent<Renderer> (); 
				rend.enabled = false;
				#endregion

				#region TriggerConfiguration
				this.triggers[i].name = "trigger_" + gameObject.name + (i+1).ToString();
				Renderer r = triggers[i].GetComponent<Renderer>(); 
				r.enabled = false;								
				this.triggers[i].tag = "Ground";
				BoxCollider BC = triggers[i].GetComponent<BoxCollider>(); 				
				BC.isTrigger = true;

                // In a tile whose name contains HOLE, the third segment's trigger (index 2) is
                // tagged HoleBottom instead of Ground.
                if (isHole) {
                    if (i == 2)
                    {
                        this.triggers[i].tag = "HoleBottom";
                    }
                }
                #endregion

                #region Pointing parent
                // Parenting after placement keeps each cube's world pose, and from then on the
                // cubes move with their point.
                points[i].parent = gameObject.transform;
				groundColliders[i].transform.parent = points[i];
				triggers[i].transform.parent = points[i];
				#endregion
				#endregion
			}
		}
	}

	#endregion
}
