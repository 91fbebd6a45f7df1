using UnityEngine;

// Added to the app's object by ApplicationManager beside BehaviorController. The trees' nodes run on
// their own components (triggers, reactors and logic nodes activate and update themselves), and nothing in
// src asks anything of this controller, so it holds nothing.
public class BehaviorTreeController : MonoBehaviour
{
}
