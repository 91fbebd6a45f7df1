using UnityEngine;
using System.Collections;

/**
 * This pretty much fixes all the black screen breaks on iOS by white listing a set number of frames
 * before your app can actually be paused. Basically giving us a pseudo-sleep on our texture
 * */

public class OnPausedTexture : MonoBehaviour {

    public GameObject background;
    public int frames = 5;

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {  
            // This runs only on resume. The background stays hidden for a number of rendered
            // frames.
            StartCoroutine(HideBackgroundForFrames());
        }


    }

    IEnumerator HideBackgroundForFrames()
    {
        background.SetActive(false);

        for (int i = 0; i < frames; ++i)
        {
            // Each wait lasts one frame, so the default of 5 hides the background for about five
            // frames.
            yield return new WaitForEndOfFrame();
        }
        background.SetActive(true);

    }
}
