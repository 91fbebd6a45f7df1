/*
 * Drives one toggleable crayon button. On Awake it subscribes to EvmevanManager.OnToggleParticles
 * and starts a coroutine that walks the manifest's MagicCrayons, one entry per frame, until it
 * finds the crayon whose ItemID equals crayonID. It then registers with the manager and waits for
 * connectedToParticleEffect before choosing a starting state. Clicks and the manager's global
 * toggle both go through ChangeState, which swaps the background texture and reports each change
 * back through CrayonChangedState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Toggles one magic-crayon effect and reports each state change to EvmevanManager.
/// </summary>
public class CrayonButton : MonoBehaviour, IHasOnClick
{
    public UIButton buttonComponent;
    public UITexture backgroundImage;
    /// <summary>
    /// Matched against MagicCrayonColor.ItemID in ConnectToColor; a value with no match leaves the
    /// button unregistered and Inactive.
    /// </summary>
    public string crayonID;
    public bool connectedToParticleEffect;
    /// <summary>
    /// When true the crayon starts Active even if its bookID differs from the selected book.
    /// </summary>
    public bool defaultEffect;
    public Texture2D clickedBackground;
    public Texture2D unclickedBackground;
    public ButtonState state = ButtonState.Inactive;
    private readonly HashSet<MagicCrayonColor> crayonsSubscribedToOnCrayonUnlocked = new HashSet<MagicCrayonColor>();
    public Color32 activeColor = Color.white;
    public Color32 disabledColor = new Color32(81, 81, 81, 255);

    public string AnalyticsNameOfInputType
    {
        get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; }
    }

    public string AnalyticsNameOfInput
    {
        get { return name; }
    }

    void Awake()
    {
        // Removing before adding keeps this handler subscribed at most once.
        EvmevanManager.OnToggleParticles -= ToggleEffect;

        EvmevanManager.OnToggleParticles += ToggleEffect;

        StartCoroutine(ConnectToColor());

    }
    void OnDestroy()
    {
        crayonsSubscribedToOnCrayonUnlocked.Clear();
        EvmevanManager.Instance.ClearCrayonButtons();
        EvmevanManager.OnToggleParticles -= ToggleEffect;
    }
    public void ChangeState(ButtonState inboundState)
    {
        // With no button component the call returns early, so the state, the texture and the
        // manager all stay as they were.
        if (buttonComponent == null)
        {
            Debug.Log("CrayonButton ChangeState " + crayonID + " button is null!");
            return;
        }
        Debug.LogWarning("Changing crayon " + crayonID + " from " + state + " to " + inboundState);
        state = inboundState;
        // Only Inactive and Active swap the texture and notify the manager; any other ButtonState
        // value is stored silently.
        if (state == ButtonState.Inactive)
        {
            backgroundImage.mainTexture = unclickedBackground;
            EvmevanManager.Instance.CrayonChangedState(this);
        }
        else if (state == ButtonState.Active)
        {
            backgroundImage.mainTexture = clickedBackground;
            EvmevanManager.Instance.CrayonChangedState(this);
        }
    }
    void OnClick()
    {
        // Clicks only flip between Inactive and Active; in any other state a click does nothing.
        if (state == ButtonState.Inactive)
        {
            ChangeState(ButtonState.Active);
        }
        else if (state == ButtonState.Active)
        {
            ChangeState(ButtonState.Inactive);
        }

    }
    IEnumerator ConnectToColor()
    {
        for (int i = 0; i < EvmevanManager.Instance.Manifest.MagicCrayons.Count; ++i)
        {
            MagicCrayonColor curCrayon = EvmevanManager.Instance.Manifest.MagicCrayons[i];
            if (curCrayon.ItemID == crayonID)
            {

                EvmevanManager.Instance.RegisterCrayonButton(this);
                if (!crayonsSubscribedToOnCrayonUnlocked.Contains(curCrayon))
                {
                    crayonsSubscribedToOnCrayonUnlocked.Add(curCrayon);
                }
                Debug.LogWarning("Found Color Match: " + curCrayon.ItemID);
                // Polls every frame until another component sets connectedToParticleEffect; if
                // that never happens the coroutine never reaches the starting-state choice.
                while (!connectedToParticleEffect)
                {
                    Debug.LogWarning("CrayonButton: ConnectToColor: ConnectedToParticleEffect : " + connectedToParticleEffect.ToString() + " FOR: " + crayonID);
                    yield return new WaitForEndOfFrame();
                }

                if (curCrayon.bookID == EvmevanManager.Instance.bookIDSelected)
                {
                    ChangeState(ButtonState.Active);
                }
                else if (defaultEffect)
                {
                    ChangeState(ButtonState.Active);
                }

                yield break;
            }


            // Each non-matching entry costs one frame, so a match at index 3 is checked only after
            // three end-of-frame waits.
            yield return new WaitForEndOfFrame();
        }
    }
    void ToggleEffect(bool t)
    {
        // Only a real change is applied: a request to activate while already Active does nothing,
        // so the manager is not told twice.
        if (t && state == ButtonState.Inactive)
        {
            ChangeState(ButtonState.Active);
        }
        else if (!t && state == ButtonState.Active)
        {
            ChangeState(ButtonState.Inactive);
        }
    }
}
