using UnityEngine;

// Added to the app's object by ApplicationManager, with BehaviorTreeController and TreeCommunicator.
// The behaviour nodes run on their own components (triggers, reactors and logic nodes activate and update
// themselves, and the experience hands reactors its handler), and nothing in src asks anything of this
// controller, so it holds nothing.
public class BehaviorController : MonoBehaviour
{
}
