namespace UI.Cards
{
	/// <summary>
	/// A card of the stream that goes to the Offers column: CardManager tells it from the others by
	/// its exact type, which the stream's JSON gives in "$type".
	/// </summary>
	public class OfferCard : CardBase
	{
	}
}
