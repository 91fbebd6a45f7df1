/*
 * Keeps the object rotating about Vector3.back by speed degrees roughly every 0.01 seconds while
 * processing is true; enabling starts the spin and disabling clears the flag so the loop ends.
 */
using UnityEngine;
using System.Collections;

public class LoadingSpinner : MonoBehaviour {
    [Range(-10,10)]
    public float speed;

    public bool processing;
	// Use this for initialization
    void OnEnable()
    {
        StartCoroutine(StartSpin());
    }
	// Update is called once per frame
	void Update () {
	    // A false flag during an enabled frame restarts the spin loop.
	    if(!processing)
        {
            StartCoroutine(StartSpin());
        }
	}

    private IEnumerator StartSpin()
    {
        if (!processing)
        {
            processing = true;
        }

        while (processing)
        {
            this.transform.Rotate(Vector3.back,speed);
            yield return new WaitForSeconds(.01f);
        }
    }

    void OnDisable()
    {
        processing = false;

    }
}
