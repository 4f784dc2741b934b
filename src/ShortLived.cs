/*
 * Destroys its game object once 1.5 seconds of game time have passed since Start.
 */
using UnityEngine;

public class ShortLived : MonoBehaviour
{
    private float t0;
    private float delay = 1.5f;

    void Start()
    {
        t0 = Time.time;
    }
    
    void Update()
    {
        if (Time.time - t0 >= delay)
        {
            Destroy(gameObject);
        }
    }
}
