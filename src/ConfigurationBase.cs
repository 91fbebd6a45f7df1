/*
 * Base for configuration-driven manager components. Each lifecycle call sets Changing, runs an
 * overridable hook, and records Active, Inactive, Destroying or Error from the hook's result.
 */
using UnityEngine;


public abstract class ConfigurationBase
	: MonoBehaviour
{
	private ObjectStatus status;
	
	
	public virtual ObjectStatus Status
	{
		get
		{
			return status;
		}
		protected set
		{
			status = value;
		}
	}
	
	public void Activate()
	{
		Status = ObjectStatus.Changing;
		if(DoActivate())
		{
			Status = ObjectStatus.Active;
		}
		else
		{
			Status = ObjectStatus.Error;
		}
	}
	
	public void Deactivate()
	{
		Status = ObjectStatus.Changing;
		if(DoDeactivate())
		{
			Status = ObjectStatus.Inactive;
		}
		else
		{
			Status = ObjectStatus.Error;
		}
	}
	
	public void Destroy()
	{
		Status = ObjectStatus.Changing;
		if(DoDestroy())
		{
			Status = ObjectStatus.Destroying;
		}
		else
		{
			Status = ObjectStatus.Error;
		}
		
		Destroy(this);
	}
	
	protected virtual bool DoActivate()
	{
		return true;
	}
	
	protected virtual bool DoDeactivate()
	{
		return true;
	}
	
	protected virtual bool DoDestroy()
	{
		return true;
	}
	
	/// <summary>
	/// When Unity destroys the component directly, the Destroy path still runs its hook, unless
	/// that path has already reached Destroying.
	/// </summary>
	private void OnDestroy()
	{
		if(Status != ObjectStatus.Destroying)
		{
			Destroy();
		}
	}
}
