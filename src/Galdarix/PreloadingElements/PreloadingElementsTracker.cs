/*
 * Tracks a set of distinct objects that must finish loading, plus one shared status. Adding sets
 * StillWaiting to true, removing the last element sets it to false, and Clear retires the old
 * status and starts a new one.
 */
using System.Collections.Generic;
using Utilities;

namespace Galdarix.PreloadingElements
{
	public class PreloadingElementsTracker
	{
		private readonly HashSet<object> preloadingElementCollection = new HashSet<object>();
		private PreloadingElementsStatus preloadingStatus;
		private System.Action<bool> currentWaitingStatusSetter;

		public PreloadingElementsTracker()
		{
			preloadingStatus = new PreloadingElementsStatus(out currentWaitingStatusSetter);
		}
		
		public bool IsStillWaiting
		{
			get
			{
				return preloadingStatus != null ? preloadingStatus.StillWaiting : false;
			}
		}
		
		public PreloadingElementsStatus Add(object preloadingElement)
		{
			if(preloadingElement == null)
			{
				Log.Warning("Galdarix.PreloadingElements: Add: Element to track it's loading status is null.");
				return null;
			}
			
			// A duplicate or null element returns null rather than the status, so a caller adding
			// an element a second time gets nothing back.
			if(preloadingElementCollection.Contains(preloadingElement))
			{
				Log.Warning("Galdarix.PreloadingElements: Add: Element is already tracked.");
				return null;
			}
			
			if(preloadingElementCollection.Add(preloadingElement))
			{
				currentWaitingStatusSetter(true);
				return preloadingStatus;
			}
			
			return null;
		}
		
		public bool Remove(object preloadingElement)
		{
			if(preloadingElement == null)
			{
				Log.Warning("Galdarix.PreloadingElements: Remove: Element to stop tracking it's loading status is null.");
				return false;
			}
			
			// Removing an element that is not tracked still returns true; only a null element
			// returns false.
			if(!preloadingElementCollection.Contains(preloadingElement))
			{
				Log.Warning("Galdarix.PreloadingElements: Remove: Element was not being tracked.");
				return true;
			}
			
			if(preloadingElementCollection.Remove(preloadingElement))
			{
				if(preloadingElementCollection.Count == 0)
				{
					currentWaitingStatusSetter(false);
				}
				
				return true;
			}
			
			return true;
		}

		/// <summary>
		/// The old status is left reporting not waiting, and later Adds hand out the new status
		/// object, so holders of the old one never see waiting again.
		/// </summary>
		public void Clear()
		{
			if(preloadingStatus != null)
			{
				currentWaitingStatusSetter(false);
				currentWaitingStatusSetter = null;
				preloadingStatus = null;
			}
			
			preloadingElementCollection.Clear();
			preloadingStatus = new PreloadingElementsStatus(out currentWaitingStatusSetter);
		}
	}
}
