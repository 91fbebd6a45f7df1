/*
 * Waiting flag whose setter goes only to the creator, through the constructor's out parameter.
 */
using System;

namespace Galdarix.PreloadingElements
{
	public class PreloadingElementsStatus
	{
		public PreloadingElementsStatus(out Action<bool> setIsDoneWaiting)
		{
			setIsDoneWaiting = (bool value) => {StillWaiting = value;};
		}
		
		public bool StillWaiting
		{
			get;
			private set;
		}
	}
}
