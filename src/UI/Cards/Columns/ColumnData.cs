using System;
using System.Collections.Generic;

namespace UI.Cards.Columns
{
	/// <summary>
	/// The cards of one column of CardManager, and the events that tell its views (the carousel's
	/// CardColumn, the AR menu tiers) that a card came or went.
	/// </summary>
	public abstract class ColumnData
	{
		/// <summary>
		/// Localization key of the text a column shows while it has no cards, e.g. "emptyDiscover";
		/// empty for the Experience column, which has no view of its own.
		/// </summary>
		public readonly string emptyCellKey;

		public event Action<CardBase> cardAddedEvent = delegate { };
		public event Action<CardBase> cardRemovedEvent = delegate { };

		protected ColumnData(string emptyCellKey)
		{
			this.emptyCellKey = emptyCellKey ?? string.Empty;
		}

		/// <summary>
		/// The live list, in column order.
		/// </summary>
		public abstract List<CardBase> cards { get; }

		/// <summary>
		/// Cards are matched by ID (CardBase.Equals).
		/// </summary>
		public bool Contains(CardBase card)
		{
			return card != null && cards != null && cards.Contains(card);
		}

		protected void RaiseCardAdded(CardBase card)
		{
			cardAddedEvent(card);
		}

		protected void RaiseCardRemoved(CardBase card)
		{
			cardRemovedEvent(card);
		}
	}
}
