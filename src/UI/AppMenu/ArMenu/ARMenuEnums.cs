/*
 * Total equals the count of members before it, not counting Invalid: 4 and 2.
 */
using UnityEngine;
using UI.Cards;

namespace UI.AppMenu.ArMenu
{
	public enum ARMenuState
	{
		Invalid = -1,
		Closed,
		Tier1,
		Tier2,
		Card,
		Total
	}

	public enum TierLevel
	{
		TierLevel1,
		TierLevel2,
		Total
	}
}
