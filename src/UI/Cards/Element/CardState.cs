/*
 * Card faces and card types. In each enum, Total is the count of the members before it: 3 and 4.
 */
using Experience;

using UI.Cards.Element.Buttons;

using UnityEngine;

namespace UI.Cards.Element
{
    public enum CardState
    {
        None,
        Front,
        Back,
        Total
    }
}

namespace UI.Cards
{
    public enum CardType
    {
        Generic,
        About,
        Intro,
        Faq,
        Total
    }
}
