/*
 * Invalid is -1, so Total, at 4, counts the four real columns.
 */
using UI.Cards.Element;
using UI.Cards.Element.Buttons;

using UnityEngine;

namespace UI.Cards
{
    public enum CardColumnType
    {
        Invalid = -1,
        Discover,
        Favorites,
        Offers,
        Experience,
        Total
    };
}
