using System;
using System.Collections.Generic;
using UnityEngine;
using Targets;

/// <summary>
/// Delegate Function that returns expected object types.
/// Create a delegate function that returns expected types
/// so that we can designate the object type without 
/// explicitly designating it in the file.
/// </summary>
public delegate TextAsset TextAssetSender();

/// <summary>
/// Delegate Function that returns expected object types.
/// Create a delegate function that returns expected types
/// so that we can designate the object type without 
/// explicitly designating it in the file.
/// </summary>
public delegate Renderer RendererSender();

/// <summary>
///  Delegate Function that returns expected object types.
/// Create a delegate function that returns expected types
/// so that we can designate the object type without 
/// explicitly designating it in the file.
/// </summary>
public delegate GameObject ObjectSender();

/// <summary>
/// Delegate Function that returns expected object types.
/// Create a delegate function that returns expected types
/// so that we can designate the object type without 
/// explicitly designating it in the file.
/// </summary>
public delegate List<GameObject> ObjectListSender();


/// <summary>
/// Takes a plain System.Object rather than a typed handler, so each implementer must cast it to the
/// type it expects.
/// </summary>
public interface iExperienceHandlerSubscriber
{
	/// <summary>
	/// An implementer that casts obj has to cope with null and with an object of another type,
	/// since the signature allows both.
	/// </summary>
	void SetExperienceHandler( System.Object obj );
}
