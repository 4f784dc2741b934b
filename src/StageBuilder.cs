/*
 * Scans the open scene once at startup, then uses a text field and a Create button to write what
 * it found to a text file. CollectTileX gathers the sorted x positions of tiles. CreateLines walks
 * those positions, snaps each matching tile to a grid of 10 and records one line per tile.
 * PositOrnamentPoint pairs every ORN object with its nearest tile and that tile's nearest COLL
 * child. CreateLines moves scene objects, so ornaments are measured against the rounded positions.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class StageBuilder : MonoBehaviour 
{
    private string filepath;
    private List<float> arrXpos;
    private List<string> arrMap;
    private List<string> arrOrn;
    private Rect rectText;
    private Rect rectButton;
    private bool buttonEvent;
    
    // Use this for initialization
	void Start () 
    {
        arrXpos = new List<float>();
        arrMap = new List<string>();
        arrOrn = new List<string>();
        rectText = new Rect(10, 10, 200, 20);
        rectButton = new Rect(230, 10, 50, 20);
        buttonEvent = false;
        filepath = string.Empty;
        // Order matters: CreateLines reads the arrXpos list filled by CollectTileX, and ornament
        // matching runs after the tiles have been rounded.
        this.CollectTileX();    
        this.CreateLines();
        this.PositOrnamentPoint();
    }
	
	// Update is called once per frame
	void Update () {	
	}

    //--- gathers the x positions of all the tiles in the scene, sorted
    void CollectTileX() 
    {
        // FindObjectsOfType returns only active objects, so inactive tiles are skipped.
        Transform[] objects = Object.FindObjectsOfType<Transform>();

        foreach (Transform obj in objects)
        {
            // Tiles are root objects that keep the default Untagged tag and whose names do not
            // start with ORN, ignoring case. Objects at negative x are ignored.
            if (obj.transform.parent == null && !obj.name.ToUpper().StartsWith("ORN") &&
                obj.tag == "Untagged")
            {

                if (obj.transform.position.x >= 0)
                {
                    arrXpos.Add(obj.transform.position.x);           
                }    
            }
        }

        // Duplicate x values stay in the list. CreateLines relies on its written list so that no
        // object is emitted twice.
        arrXpos = arrXpos.OrderBy(x => x).ToList();
   }
    //--- helper function to round the position if passed
    private void RoundPosition(Transform myObj) 
    {
        // x is truncated rather than floored. Every object reaching here has x ≥ 0, where the two
        // agree.
        int x = (int)myObj.position.x;
        int y = Mathf.FloorToInt(myObj.position.y);
        int z = Mathf.FloorToInt(myObj.position.z);

        int u = x % 10;
        // Adding 10 before the second modulo keeps the remainder within 0 to 9 for negatives. For
        // example, y = -3.2 floors to -4, -4 % 10 is -4, and the result is 6, so y rounds up by 4
        // to 0.
        int v = (y % 10 + 10) % 10;
        int w = (z % 10 + 10) % 10;        


        // Remainders 0 to 4 round down and 5 to 9 round up. For example, x = 23.7 truncates to 23
        // and becomes 20, while x = 25 becomes 30.
        if (u < 5)
        {
            x -= u;
        }
        else 
        {
            x += (10 - u);
        }

        if (v < 5)
        {
            y -= v;
        }
        else 
        {
            y += (10 - v);
        }

        if (w < 5)
        {
            z -= w;
        }
        else 
        {
            z += (10 - w);
        }

        myObj.position = new Vector3(x, y, z);
    }

    void CreateLines() 
    {
        Transform[] objects = Object.FindObjectsOfType<Transform>();
        List<Transform> written = new List<Transform>();

       for (int j = 0; j < arrXpos.Count; j++ )
       {
           foreach (Transform obj in objects)
           {
               // Exact float equality holds because arrXpos was read from these same transforms.
               // The match is tested before RoundPosition moves the object.
               if (obj.position.x == arrXpos[j] && !written.Contains(obj) &&
                       !obj.name.ToUpper().StartsWith("ORN") &&
                       obj.tag == "Untagged" &&
                       obj.transform.parent == null)
               {
                   written.Add(obj);
                   this.RoundPosition(obj);
                   // The fields are name, x, z and y, with z placed before y, all taken after
                   // rounding.
                   string theName = obj.name + ";" + obj.transform.position.x + ";" + obj.transform.position.z + ";" + obj.transform.position.y;
                   arrMap.Add(theName);
               }
           }
       }
    }


    /// <summary>
    /// Only direct children whose names start with COLL (ignoring case) are returned. Grandchildren
    /// are not searched.
    /// </summary>
    List<Transform> GrabChildren(Transform myObj) 
    {
        List<Transform> listChildCollider = new List<Transform>();

        int childAmount = myObj.childCount;

        for (int i = 0; i < childAmount; i++)
        {
            Transform child = myObj.GetChild(i);
            if (child.name.ToUpper().StartsWith("COLL"))
            {
                listChildCollider.Add(child);
            }
        }

        return listChildCollider;
    }
    //---
    void PositOrnamentPoint() 
    {
        Transform[] objects = Object.FindObjectsOfType<Transform>();

        foreach (Transform obj in objects)
        {
            // -1 means no candidate has been measured yet, since real distances are never
            // negative.
            float dist = -1;
            float dist2 = -1;
            Transform closestObj = null;
            Transform finalObjCollider = null;
            
            if (obj.name.ToUpper().StartsWith("ORN"))
            { 
                foreach (Transform obj2 in objects)
                {
                    // Candidates pass the same filter that CollectTileX uses for tiles.
                    if (obj2.parent == null && 
                        !obj2.name.ToUpper().StartsWith("ORN")) 
                    {          
                        if (obj2.position.x >= 0 &&
                            obj2.tag == "Untagged")
                        {
                            float distTemp = Vector3.Distance(obj2.position, obj.position);
                            if (dist == -1)
                            {
                                dist = distTemp;
                                closestObj = obj2;
                            }
                            else if (distTemp < dist)
                            {
                                dist = distTemp;
                                closestObj = obj2;
                            }                 
                        }
                    }
                }

                List<Transform> lstChild = closestObj != null ? this.GrabChildren(closestObj) : null;

                if (lstChild != null && lstChild.Count > 0) 
                {
                    foreach (Transform child in lstChild)
                    {
                        float dist2Temp = Vector3.Distance(child.position, obj.position);
                        if (dist2 == -1)
                        {
                            dist2 = dist2Temp;
                            finalObjCollider = child;
                        }
                        else if (dist2Temp < dist2)
                        {
                            dist2 = dist2Temp;
                            finalObjCollider = child;     
                        }
                    }                
                }

                // An ornament whose nearest tile has no COLL child produces no line.
                if (obj != null && closestObj != null && finalObjCollider != null)
                {
                    // The format is ornament;tile;collider, using names only.
                    string theName = obj.name + ";" + closestObj.name + ";" + finalObjCollider.name;
                    arrOrn.Add(theName);

                }
            }
        }
    }

    /// <summary>
    /// Replaces any existing file at filepath and writes the tile lines, a separator and then the
    /// ornament lines.
    /// </summary>
    void OutputFile() {
        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }
        using (StreamWriter outputFile = new StreamWriter(filepath)) 
        {
            foreach (string line in arrMap)
            {
                outputFile.WriteLine(line);   
            }

            // WriteLine adds its own terminator, so this emits three line breaks between the
            // sections.
            outputFile.WriteLine("\n\n");

            foreach (string line in arrOrn)
            {
                outputFile.WriteLine(line);
            }
        }    
    }

    /// <summary>
    /// OnGUI can run several times per frame, but GUI.Button returns true only on the event that
    /// completes a click. Each click therefore writes the file once, using the data collected in
    /// Start.
    /// </summary>
    void OnGUI()
    {
        filepath = GUI.TextField(rectText, filepath);
        buttonEvent = GUI.Button(rectButton, "Create");
        if (buttonEvent)
        {
            OutputFile();
            buttonEvent = false;
        }
    }
}
