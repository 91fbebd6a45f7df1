using System;
using System.Collections.Generic;

namespace UI.Cards.Columns
{
	/// <summary>
	/// A column the user fills (the favourites): a CuratedList kept under a key by IOManager, so it
	/// survives restarts. A card already in it is not added again; when it holds maxCards cards, the
	/// oldest one makes room for the new one.
	/// </summary>
	public class ColumnDataCurated : ColumnData
	{
		private readonly int maxCards;

		private readonly CuratedList<CardBase> curatedList;

		private readonly Action<CardBase> onCardAdded;

		public ColumnDataCurated(string emptyCellKey, int maxCards, string key, Action<CardBase> onCardAdded) : base(emptyCellKey)
		{
			this.maxCards = maxCards;
			this.onCardAdded = onCardAdded;
			curatedList = new CuratedList<CardBase>(key);
		}

		public override List<CardBase> cards
		{
			get { return curatedList.GetList(); }
		}

		public void Add(CardBase card)
		{
			if (card == null || curatedList.Contains(card))
			{
				return;
			}

			while (maxCards > 0 && cards.Count >= maxCards)
			{
				CardBase oldest = cards[0];
				curatedList.Remove(oldest);
				RaiseCardRemoved(oldest);
			}

			curatedList.Add(card);
			RaiseCardAdded(card);

			if (onCardAdded != null)
			{
				onCardAdded(card);
			}
		}
	}
}
