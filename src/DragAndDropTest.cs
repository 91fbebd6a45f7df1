/*
 * A MonoBehaviour whose Start, Update and OnGUI hooks are all empty.
 */
using UnityEngine;
using Vuforia;

public class DragAndDropTest : MonoBehaviour {

    void Start () {
    }
    
    void Update () {
	   
    }
    
    void OnGUI()
    {
    }
}
