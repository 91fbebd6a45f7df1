/*
 * Declares no members; everything comes from WebCamAbstractBehaviour.
 */
using UnityEngine;
using Vuforia;

namespace Vuforia
{	
	public class WebCamBehaviour : WebCamAbstractBehaviour
	{					
	}
}
