/*
 * Defines the two concrete tiers. Tier1 holds tool buttons: flashlight, share, photo, and
 * center/reset in the Vision4D state. It adds or drops the share button as experience cards come
 * and go. Tier2 holds one button per experience card and pairs each requested button with its card
 * through a queue. It orders the buttons by card title and scrolls with a horizontal drag that
 * snaps to the nearest step on release.
 */
using System;
using System.Collections.Generic;
using UI.Cards;

namespace UI.AppMenu.ArMenu
{
    public class Tier1 : ATier
    {
        private const string FLASHLIGHT_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Flashlight";

        private const string SHARING_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Share";

        private const string PHOTO_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Photo";

        private const string CENTER_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Center";

        private const string RESET_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Reset";
        
        private const string SHARE_BUTTON_NAME = "Sharing Button";

        private const string FLASHLIGHT_BUTTON_NAME = "Flashlight Button";
        
        private const string PHOTO_BUTTON_NAME = "Photo Button";

        private const string CENTER_BUTTON_NAME = "Center Button";

        private const string RESET_BUTTON_NAME = "Reset Button";

        public override TierLevel Level
        {
            get { return TierLevel.TierLevel1; }
        }

        protected override int ButtonSort(TierButton a, TierButton b)
        {
            // The negated comparison gives descending order of GameObject names.
            return -a.name.CompareTo(b.name);
        }


        protected override void CardAdded(CardBase newCard)
        {
            if (!HasButton(SHARE_BUTTON_NAME))
            {
                AddShareButton();
            }
            else
            {
                Utilities.Log.Debug("Tier1::CardAdded - Share button already exists.");
            }
        }

        protected override void CardRemoved(CardBase oldCard)
        {
            // Drops the share button only once the last experience card is gone.
            if (HasButton(SHARE_BUTTON_NAME) && CardManager.experiences.cards.Count == 0)
            {
                RemoveButton(SHARE_BUTTON_NAME);
            }
        }

        protected override void DoActivate()
        {
            // Starts at the first position. A name that is already registered is warned about and
            // skipped by AddButton.
            LocalRotation = 0;

            if (TierButtonFlashlight.flashLightAvailable)
            {
                AddButton(FLASHLIGHT_BUTTON_NAME, FLASHLIGHT_PREFAB_PATH);
            }

            AddShareButton();
            
            AddButton(PHOTO_BUTTON_NAME, PHOTO_PREFAB_PATH);

            if (ApplicationManager.Instance.State == ApplicationManager.ApplicationState.Vision4D)
            {
                AddVision4D();
            }
        }

        private void AddShareButton()
        {
            // The share button needs sharing allowed, an Experience column, and at least one
            // experience card.
            if (experienceCardsAvailible && CardManager.experiences.cards.Count > 0)
            {
                AddButton(SHARE_BUTTON_NAME, SHARING_PREFAB_PATH);
            }
        }

		private void AddVision4D()
		{
			AddButton(CENTER_BUTTON_NAME, CENTER_PREFAB_PATH);
			AddButton(RESET_BUTTON_NAME, RESET_PREFAB_PATH);
		}
	}

    public class Tier2 : ATier
    {
        private const string CARD_BUTTON_WITHOUT_CARD_ERROR = "Tier2::RegisterNewButton - A CardButton was made without an experience card available! Destroying.";

        private const string CARD_BUTTON_PREFAB_PATH = "_ArMenu/_MenuElements/_TierButtons/Tier Button Card";

        /// <summary>
        /// Cards waiting for their button. CardAdded enqueues one for each AddButton, and
        /// RegisterNewButton dequeues them in order, so buttons are matched to cards in the order
        /// they register.
        /// </summary>
        private readonly Queue<CardBase> pendingCards = new Queue<CardBase>();

        /// <summary>
        /// Converts drag pixels to rotation units; set on enable to 1 / (2 * root widget width).
        /// </summary>
        private float widgetScale;

        // The finger dragging this row, -1 while none is.
        private int fingerIndex = -1;

        public override TierLevel Level 
        {
            get { return TierLevel.TierLevel2; }
        }

        public override void RegisterNewButton(TierButton newButton)
        {
            // A button that registers with no card queued cannot be bound and is destroyed.
            if (pendingCards.Count > 0)
            {  
                var card = pendingCards.Dequeue();
                // The card is attached before base registration, so ButtonSort can already read
                // its title; the Card setter also fills the label.
                newButton.gameObject.name = card.Title;
                ((CardTierButton)newButton).Card = card;

                base.RegisterNewButton(newButton);
            }
            else
            {
                Utilities.Log.Error(CARD_BUTTON_WITHOUT_CARD_ERROR);
                UnityEngine.Object.Destroy(newButton.gameObject);
            }
        }

        protected override int ButtonSort(TierButton a, TierButton b)
        {
            CardTierButton ca = a as CardTierButton;
            CardTierButton cb = b as CardTierButton;

            // Buttons without a titled card sort before the others; titled ones are ordered by
            // string.CompareTo on the title.
            if (ca == null || ca.Card == null || string.IsNullOrEmpty(ca.Card.Title))
            {
                return -1;
            }

            if (cb == null || cb.Card == null || string.IsNullOrEmpty(cb.Card.Title))
            {
                return 1;
            }

            return ca.Card.Title.CompareTo(cb.Card.Title); 
        }

        protected override void DoOnEnable()
        {
            var rootWidget = NGUITools.FindInParents<UIWidget>(transform);
            // Example: a root width of 800 gives 1/1600, so a 160-pixel drag moves LocalRotation
            // by 0.1.
            widgetScale = 1f / (rootWidget.width * 2f);
        }

        protected override void DoActivate()
        {
            LocalRotation = 0;

            // Without an Experience column or card list there are no buttons to request.
            if (CardManager.experiences == null || CardManager.experiences.cards == null)
            {
                return;            
            }

            foreach (var card in CardManager.experiences.cards)
            {
                if (card != null)
                {
                    CardAdded(card);
                }
            }
        }

        protected override void CardAdded(CardBase cardBase)
        {
            // The button made for the card takes it from the queue when it registers.
            pendingCards.Enqueue(cardBase);
            AddButton(cardBase.Title, CARD_BUTTON_PREFAB_PATH);
        }

        protected override void CardRemoved(CardBase cardBase)
        {
            RemoveButton(cardBase.Title);
        }
        
        private void OnDrag(DragGesture gesture)
        {
            FingerGestures.Finger finger = gesture.Fingers[0];

            // A drag is taken up only when it starts on this GameObject; later phases are ignored
            // unless they come from that same finger.
            if (gesture.Phase == ContinuousGesturePhase.Started)
            {
                if (gesture.Selection != gameObject)
                {
                    return;
                }

                fingerIndex = finger.Index;
            }
            else if (fingerIndex == finger.Index)
            {
                if (gesture.Phase == ContinuousGesturePhase.Updated)
                {
                    // A positive x delta raises LocalRotation, which lowers Rotation and moves
                    // every button back along its clip; the setter clamps the result.
                    float deltaX = widgetScale * gesture.DeltaMove.x;
                    LocalRotation += deltaX;
                    return;
                }

                // Any other phase from the tracked finger ends the drag and snaps to a multiple of
                // step. Example with step 0.167 and RotationMax 0.333: at 0.2, rest is 0.033,
                // rotation_free 0.167 and rotation_buy 0.333, and 0.033 < 0.133, so it lands on
                // 0.167. At -0.05 the remainder keeps its sign, so rotation_free is 0 and it snaps
                // to 0.
                float rest = LocalRotation % step;
                float rotation_free = UnityEngine.Mathf.Max(LocalRotation - rest, 0);
                float rotation_buy = UnityEngine.Mathf.Min(LocalRotation + step - rest, RotationMax);

                // If the distance from the current postition to rotation_free is bigger than the distance to rotation_buy,
                // we want to position us at rotation_buy, if not, position us at rotation_free. 
                LocalRotation = (LocalRotation - rotation_free) > (rotation_buy - LocalRotation) ? rotation_buy : rotation_free;
                // Frees the tier for a new drag.
                fingerIndex = -1;
            }
        }
    }
}
