/*
 * Requests the ColorRecoMode menu state on every enable, but while UIManager reports a transition
 * it only logs a warning and leaves the state unchanged.
 */
using UnityEngine;

/*
 * This simple component switches the menu to colour recognition mode when the Magic Crayon is enabled.
 */

public class MagicCrayonComponent : MonoBehaviour
{
    public void OnEnable()
    {
        if (UIManager.Transitioning)
        {
            Debug.LogWarning("UI TRansitioning");
            return;
        }
        UIManager.ChangeMenuState("ColorRecoMode");
    }

    public void OnDisable()
    {
        enabled = false;
    }
}
