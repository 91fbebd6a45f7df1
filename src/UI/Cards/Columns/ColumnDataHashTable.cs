using System.Collections.Generic;

namespace UI.Cards.Columns
{
	/// <summary>
	/// The cards of the experiences in front of the camera, one per card ID. The AR menu follows it
	/// through cardAddedEvent and cardRemovedEvent.
	/// </summary>
	public class ColumnDataHashTable : ColumnData
	{
		private readonly Dictionary<int, CardBase> table = new Dictionary<int, CardBase>();

		private readonly List<CardBase> cardList = new List<CardBase>();

		public ColumnDataHashTable() : base(string.Empty)
		{
		}

		public override List<CardBase> cards
		{
			get { return cardList; }
		}

		/// <summary>
		/// The card of this column with the ID of the given one, or null.
		/// </summary>
		public CardBase Find(CardBase card)
		{
			CardBase found = null;
			if (card != null)
			{
				table.TryGetValue(card.ID, out found);
			}
			return found;
		}

		public void Add(CardBase card)
		{
			if (card == null || table.ContainsKey(card.ID))
			{
				return;
			}

			table[card.ID] = card;
			cardList.Add(card);
			RaiseCardAdded(card);
		}

		public void Remove(CardBase card)
		{
			CardBase found = Find(card);
			if (found == null)
			{
				return;
			}

			table.Remove(found.ID);
			cardList.Remove(found);
			RaiseCardRemoved(found);
		}
	}
}
