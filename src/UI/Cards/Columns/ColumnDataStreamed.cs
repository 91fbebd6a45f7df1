using System;
using System.Collections.Generic;
using System.Linq;

namespace UI.Cards.Columns
{
	/// <summary>
	/// A column fed by the card stream. Only its owner changes it: the constructor hands back the getter
	/// and the setter that CardManager.CardsReturned uses to compare and replace the column's cards.
	/// </summary>
	public class ColumnDataStreamed<T> : ColumnData where T : CardBase
	{
		private T[] streamedCards = new T[0];

		private readonly List<CardBase> cardList = new List<CardBase>();

		public ColumnDataStreamed(string emptyCellKey, out Func<T[]> getCards, out Action<T[]> setCards) : base(emptyCellKey)
		{
			getCards = () => streamedCards;
			setCards = SetCards;
		}

		public override List<CardBase> cards
		{
			get { return cardList; }
		}

		/// <summary>
		/// Replaces the cards, then reports the cards that left and the cards that came, matched by ID.
		/// </summary>
		private void SetCards(T[] newCards)
		{
			T[] oldCards = streamedCards;
			streamedCards = newCards ?? new T[0];

			cardList.Clear();
			cardList.AddRange(streamedCards.Cast<CardBase>());

			foreach (T card in oldCards.Where(c => !streamedCards.Contains(c)))
			{
				RaiseCardRemoved(card);
			}

			foreach (T card in streamedCards.Where(c => !oldCards.Contains(c)))
			{
				RaiseCardAdded(card);
			}
		}
	}
}
