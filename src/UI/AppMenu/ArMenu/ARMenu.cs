/*
 * Drives a tiered AR menu through the state property. Each assignment may redirect the requested
 * state by the number of experience cards, and it switches the UIManager menu state when entering
 * or leaving Card. It then rebuilds one inherited view branch per state, emptying the branches of
 * states above the current one, so lower tiers stay open beneath higher ones. While in Tier2 it
 * listens for removed experience cards and falls back to Tier1 when a tier-2 list drops below two
 * buttons.
 */
using UI.Cards;
using UI.Cards.Lists;

using UnityEngine;

namespace UI.AppMenu.ArMenu
{
    public class ARMenu : ViewElementBranch
    {
        #region Static Fields

        private const string CARD_ROOT_NAME = "Card List Root";

        #endregion

        #region Fields

        private ARMenuState currentState = ARMenuState.Invalid;

        /// <summary>
        /// Entry i holds the view element for the state whose integer value is i, so the array
        /// order must follow the enum order.
        /// </summary>
        [EnumerateArrayAttribute(typeof(ARMenuState))]
        [SerializeField] private string[] menuElements = new string[4];

        #endregion

        #region Public Properties

        public CardBase card { get; private set; }

        public ARMenuState state
        {
            get
            {
                return currentState;
            }
            set
            {
                // Tier2 is redirected by the experience count. With one card, a request from Tier1
                // opens that card directly and a request from Card goes back to Tier1. With zero
                // cards it becomes Tier1, and with two or more it stays Tier2. Without an
                // experience column the call logs and leaves the state unchanged.
                if (value == ARMenuState.Tier2)
                {
                    if (CardManager.HasCardColumn(CardColumnType.Experience))
                    {
                        int count = CardManager.experiences.cards.Count;
                        if(count == 1)
                        {
                            if(currentState == ARMenuState.Tier1)
                            {
                                card = CardManager.experiences.cards[0];
                                value = ARMenuState.Card;
                            }
                            else if(currentState == ARMenuState.Card)
                            {
                                value = ARMenuState.Tier1;
                            }
                        }
                        else if(count == 0)
                        {
                            value = ARMenuState.Tier1;
                        }
                    }
                    else
                    {
                        Utilities.Log.Error("ARMenu: set_state: was told to change to tier 2 when experiences are off.");
                        return;
                    }
                }

                // Uses the redirected value, so the listener is attached only when the menu really
                // ends in Tier2 and is detached for any other state.
                if (CardManager.HasCardColumn(CardColumnType.Experience))
                {
                    if(value == ARMenuState.Tier2)
                        CardManager.experiences.cardRemovedEvent += CardRemoved;
                    else
                        CardManager.experiences.cardRemovedEvent -= CardRemoved;
                }
                
                ARMenuState oldState = currentState;
                currentState = value;

                if (currentState == ARMenuState.Card)
                {
                    UIManager.ChangeMenuState("ARMenuCard");
                }
                else if (oldState == ARMenuState.Card && currentState != ARMenuState.Closed)
                {
                    UIManager.ChangeMenuState(Targets.TargetManager.AllActiveTargetTransforms().Count > 0 ? "Tracking" : "AR");
                }

                // Example: at Tier1, the Closed and Tier1 branches get their element and every
                // later state's branch gets an empty list, which closes it; in Card only the Card
                // branch keeps its element.
                for(ARMenuState type = ARMenuState.Closed ; type < ARMenuState.Total ; type++)
                {
                    SetBranchElements(type.ToString(), GetMenuElementsForState(type));
                }

                // Runs after the loop because SetBranchElements creates the Card branch transform,
                // and GetBranchTransform returns null for a branch that does not exist yet.
                if (currentState == ARMenuState.Card)
                    GameObjectExtensions.GetComponentInChildren<UILabel>(GetBranchTransform("Card").gameObject, true).text = card.Title;
            }
        }

        #endregion

        #region Public Methods

        public void ShowCard(CardBase card)
        {
            this.card = card;
            state = ARMenuState.Card;
        }

        #endregion

        #region MonoBehaviour

        private void Start()
        {
            // Opens at Tier1 when returning from a retake, otherwise closed; the flag is cleared
            // so it applies to one start only.
            state = UI.AppMenu.ImageReview.ButtonRetake.pressedRetake ? ARMenuState.Tier1 : ARMenuState.Closed;
            UI.AppMenu.ImageReview.ButtonRetake.pressedRetake = false;
        }

        private void OnDestroy()
        {
            if (CardManager.HasCardColumn(CardColumnType.Experience))
                CardManager.experiences.cardRemovedEvent -= CardRemoved;
        }

        #endregion

        #region Private Methods

        private void Close()
        {
            state = ARMenuState.Closed;
        }

        #endregion

        #region Private Methods

        private string[] GetMenuElementsForState(ARMenuState stateType)
        {
            if (stateType > state) return new string[0];
            if (state == ARMenuState.Card && stateType != ARMenuState.Card) return new string[0];

            return new string[]{ menuElements[(int)stateType] };
        }

        private void CardRemoved(CardBase cardBase)
        {
            // The check is deferred through Invoke instead of running inside the event, and
            // IsInvoking keeps several removals from queuing more than one check.
            if (state > ARMenuState.Tier1 && !IsInvoking("CheckTiers"))
                Invoke("CheckTiers", 0f);
        }

        private void CheckTiers()
        {
            if (state > ARMenuState.Tier1)
            {
                var tiers = GetComponentsInChildren<ATier>();
                foreach (var tier in tiers)
                {
                    if (tier.Level == TierLevel.TierLevel2 && tier.ButtonCount < 2)
                    {
                        state = ARMenuState.Tier1;
                    }
                }
            }
        }

        #endregion
    }
}
