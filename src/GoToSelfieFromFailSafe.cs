/*
 * Button handler that moves the fail-safe character view into selfie mode.
 */
using UnityEngine;

public class GoToSelfieFromFailSafe : MonoBehaviour
{
    void OnClick()
    {
        FailSafeCharacterMode.instance.GoToSelfieMode();
    }
}
