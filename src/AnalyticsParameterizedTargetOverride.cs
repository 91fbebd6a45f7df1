/*
 * Adds the book ID as the logger's target ID after the base override succeeds, and returns false
 * with an error when no book ID is set.
 */
using UnityEngine;

public class AnalyticsParameterizedTargetOverride : AnalyticsNameOverride {

	[HideInInspector]
	public string bookId;
	
	public override bool SetValues(AnalyticsMenuInputLogger logger) {
		if(!base.SetValues(logger)) {
			return false;
		}
		
		if(string.IsNullOrEmpty(bookId)) {
			Utilities.Log.Error("AnalyticsParameterizedTargetOverride: SetValue: Did not have the bookId set.");
			return false;
		}

		logger.inputTargetId = bookId;
		
		return true;
	}
}
