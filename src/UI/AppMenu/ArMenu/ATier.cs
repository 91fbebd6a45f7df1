/*
 * Lays out one ring of AR menu buttons. It keeps the registered TierButtons in the subclass's sort
 * order and turns their number into a step, an offset and a scroll limit. Each button adds its own
 * slot to these to find where on its clip it should sit. Subclasses decide which buttons exist, in
 * DoActivate and through the experience-card events, and ask for them with AddButton and
 * RemoveButton. Each new button then calls RegisterNewButton from its own Start, and the layout is
 * recomputed once, deferred, after any change. SetToClose shrinks every position toward zero each
 * frame, so the buttons slide back to the start of their clips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Cards;

namespace UI.AppMenu.ArMenu
{
    public abstract class ATier : ViewElementBranch
    {
        /// <summary>
        /// Up to this many buttons share the layout evenly. From this count on, the step is set as
        /// if there were three buttons, and the extra ones are reached by scrolling (see
        /// SetupRotationSetting).
        /// </summary>
        private const int MAX_BUTTONS = 4;

        private const string BUTTON_NOT_FOUND_ERROR = "ATier::RemoveButton - Could not find button with name \"{0}\".";

        private const string BUTTON_ALREADY_EXISTS_ERROR = "ATier::{0} - Button already exists for name \"{1}\". Destroying/aborting.";

        private readonly List<TierButton> tierButtons = new List<TierButton>();

        /// <summary>
        /// Base position added to every button. It shrinks while closing and is reset by
        /// SetupRotationSetting.
        /// </summary>
        private float offset;

        // Share of the rotations that closing takes away each frame.
        private float closingLerp = 0.2f;

        /// <summary>
        /// Scroll position within the tier. LocalRotation keeps it between -halfStep and
        /// RotationMax + halfStep, but closing shrinks it directly.
        /// </summary>
        private float finalLocalRotation;

        private IEnumerator hideElements;
        
        public abstract TierLevel Level { get; }

        protected abstract void CardAdded (CardBase newCard);

        protected abstract void CardRemoved (CardBase oldCard);

        protected abstract void DoActivate();

        protected abstract int ButtonSort(TierButton a, TierButton b);

        public float LocalRotation
        {
            get { return finalLocalRotation; }
            
            // The clamp lets a drag overshoot either end by half a step; Tier2 snaps back into
            // 0..RotationMax when the drag ends.
            set
            {
                finalLocalRotation = UnityEngine.Mathf.Clamp(value, -halfStep, RotationMax + halfStep);
            }
        }
        
        public float Rotation
        {
            // Shared part of every button's target. A button at slot i aims for Rotation + step *
            // i, so raising LocalRotation moves all buttons back along their clips together.
            get { return offset - finalLocalRotation; }
        }

        public float RotationMax { get; private set; }

        public int ButtonCount
        {
            get
            {
                return tierButtons.Count;
            }
        }
        
        protected float step { get; private set; }
        
        protected bool experienceCardsAvailible
        {
            get
            {
                return !CardManager.DontAllowSharing && CardManager.HasCardColumn(CardColumnType.Experience);
            }
        }

        private float halfStep { get; set; }

        public void Activate()
        {
            // Subscribes to experience-card changes only when sharing is allowed and the
            // Experience column exists; OnDestroy unsubscribes under the same test.
            if (experienceCardsAvailible)
            {
                CardManager.experiences.cardAddedEvent += CardAdded;
                CardManager.experiences.cardRemovedEvent += CardRemoved;
            }

            DoActivate();
        }

        public void SetToClose()
        {
            // Restarts the closing animation rather than running two at once, since both would
            // shrink the same values.
            if (hideElements != null)
            {
                StopCoroutine(hideElements);
            }
            
            hideElements = HideElements();
            StartCoroutine(hideElements);
        }

        public virtual void RegisterNewButton(TierButton newButton)
        {
            // A repeated registration destroys the new button's GameObject; otherwise the list is
            // re-sorted and the layout recomputed.
            if (!tierButtons.Contains(newButton))
            {
                tierButtons.Add(newButton);
                tierButtons.Sort(ButtonSort);
                InvokeSetupRotationSetting();
            }
            else
            {
                Utilities.Log.Warning(string.Format(BUTTON_ALREADY_EXISTS_ERROR, "RegisterNewButton", newButton.ButtonName));
                UnityEngine.Object.Destroy(newButton.gameObject);
            }
        }

        protected bool HasButton(string buttonName)
        {
            // Sees only registered buttons, which join the list in their own Start, not when
            // AddButton is called.
            return GetButton(buttonName) != null;
        }

        protected void AddButton(string buttonName, string prefabPath)
        {
            if (!HasButton(buttonName))
            {
                // Asks the branch to build the prefab under this name; the resulting TierButton
                // registers itself later.
                SetBranchElements(buttonName, new[] { prefabPath });
            }
            else
            {
                Utilities.Log.Warning(string.Format(BUTTON_ALREADY_EXISTS_ERROR, "AddButton", buttonName));
            }
        }
        
        protected void RemoveButton(string buttonName)
        {
            var button = GetButton(buttonName);

            if (button != null)
            {
                tierButtons.Remove(button);
                SetBranchElements(buttonName, new string[0]);

                InvokeSetupRotationSetting();
            }
            else
            {
                Utilities.Log.Warning(string.Format(BUTTON_NOT_FOUND_ERROR, buttonName));
            }
        }

        private void SetupRotationSetting()
        {
            // Example with five buttons: button_final is 3 and button_first 2, so step = 1/3 * 0.5
            // ≈ 0.167, halfStep ≈ 0.083, offset ≈ 0.333 and RotationMax = 2 * step ≈ 0.333, with
            // targets 0, 0.167 … 0.667. With two buttons, step is 0.25, offset 0.375 and
            // RotationMax 0, so nothing scrolls.
            int button_final = tierButtons.Count < MAX_BUTTONS ? tierButtons.Count : MAX_BUTTONS - 1;
            int button_first = tierButtons.Count - button_final;

            // With no buttons, step is 0 and the division by button_final is not evaluated.
            step = tierButtons.Count != 0 ? 1f / button_final * 0.5f : 0;
            halfStep = step * 0.5f;

            offset = 0.25f + step * 0.5f;

            float rotation_min = button_first * step;

            RotationMax = rotation_min;

            for (int i = 0, count = tierButtons.Count; i < count; ++i)
                tierButtons[i].targetLocalRotation = step * i;
        }

        /// <summary>
        /// Each frame, pulls every button target, the scroll position and the offset 20% closer to
        /// zero (factor 0.8, so about 11% remains after ten frames). It runs until the component is
        /// disabled.
        /// </summary>
        private IEnumerator HideElements()
        {
            while (enabled)
            {
                float reverse = 1f - closingLerp;

                foreach (var tierButton in tierButtons)
                {
                    tierButton.targetLocalRotation *= reverse;
                }
                    
                finalLocalRotation *= reverse;
                    
                offset *= reverse;

                yield return new UnityEngine.WaitForEndOfFrame();
            }

            hideElements = null;
        }

        private void InvokeSetupRotationSetting()
        {
            // Invoke with zero delay defers the recompute. The IsInvoking check folds several
            // changes made before it runs into one.
            if (!IsInvoking("SetupRotationSetting"))
            {
                Invoke("SetupRotationSetting", 0);
            }
        }

        private TierButton GetButton(string buttonName)
        {
            // Matches ButtonName, which TierButton takes from its parent transform's name; returns
            // null when no button matches.
            var button = tierButtons.Find(tierButton => tierButton.ButtonName == buttonName);
            return button;
        }

        private void OnDestroy()
        {
            if (experienceCardsAvailible)
            {
                CardManager.experiences.cardAddedEvent -= CardAdded;
                CardManager.experiences.cardRemovedEvent -= CardRemoved;
            }
        }
    }
}
