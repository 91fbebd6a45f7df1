/*
 * Kinds of outside event, and the two kinds of share card: app or content.
 */
using UnityEngine;

namespace Utilities
{
	public enum OutsideEventType
	{
		WebPage,
		SharePanel,
		Video
	}
	
	public enum ShareCardType
	{
		app,
		content
	}
}
