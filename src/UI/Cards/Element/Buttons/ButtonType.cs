/*
 * The kinds of card button. Total is 15, the count of members before it.
 */
namespace UI.Cards.Element.Buttons
{
    public enum ButtonType
    {
        Link,
        TermsAndConditions,
        Code,
        Share,
        AddToFavorites,
        DeleteFromFavorites,
        ViewInWeb,
        Print,
        Expires,
        Redemption,
        Cards,
        Mission,
        MissionComplete,
		Scan,
		Empty,
        Total
    }
}
