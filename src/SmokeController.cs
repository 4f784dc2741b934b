using UnityEngine;

public class SmokeController : MonoBehaviour {

    public GameObject follow;

    private Transform target;
    private Transform me;


    // Use this for initialization
    void Start () {
        // follow must be assigned before Start.
        target = this.follow.transform;
        me = this.transform;
    }
    
    // Update is called once per frame
    void Update () {
        // Copies only position each frame, so rotation and scale are not followed.
        me.position = new Vector3(target.position.x, target.position.y, target.position.z);
    }
}
