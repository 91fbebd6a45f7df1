/*
 * Tier button bound to one card. Setting Card shows the card's title on the UILabel found below
 * it, and a click asks the enclosing ARMenu to show that card.
 */
using UI.Cards;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
    public class CardTierButton : TierButton
    {
        private CardBase cardBase;

        private UILabel uiLabel;

        public CardBase Card
        {
            get { return cardBase; }
            set
            {
                // A null card is logged and ignored, leaving any previous card in place.
                if (value == null)
                {
                    Utilities.Log.Error("CardTierButton::card::set - value is NULL!");
                    return;
                }

                cardBase = value;

                if (label != null)
                {
                    label.text = Card.Title;
                }
                else
                {
                    Utilities.Log.Error("CardTierButton::card::set - No UILabel!");
                }
            }
        }

        private UILabel label
        {
            get
            {
                // Looked up on first use and cached; a null result is searched for again on the
                // next read.
                if (uiLabel == null)
                {
                    uiLabel = GameObjectExtensions.GetComponentInChildren<UILabel>(gameObject, true);
                }

                return uiLabel;
            }
        }

        private void OnClick()
        {
            NGUITools.FindInParents<ARMenu>(transform).ShowCard(Card);
        }
    }
}
