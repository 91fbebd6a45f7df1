using UnityEngine;

// Added to the app's object by ApplicationManager beside BehaviorController. The nodes of a tree reach
// one another directly through their lists (controls, fires, releaseReactors) and messages, and nothing in
// src asks anything of this communicator, so it holds nothing.
public class TreeCommunicator : MonoBehaviour
{
}
