/*
 * In Hebrew only, enlarges this object by 0.1 per axis, then after half a second sets its scale to
 * exactly 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HebrewButton : MonoBehaviour
{
    void Start()
    {
        if (Localization.language.ToString() == "Hebrew")
        {
            StartCoroutine("ScaleTexture");
        }
    }

    IEnumerator ScaleTexture()
    {
        transform.localScale += (new Vector3(.1f, .1f, .1f));

        yield return new WaitForSeconds(0.5f);

        transform.localScale = new Vector3(1, 1, 1);
    }
}
