using UnityEngine;

public class autoRotate : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Turns 0.3 degrees per frame, so speed follows frame rate.
        transform.Rotate(Vector3.up, 0.3f);
	}
}
