/*
 * Holds one configuration: the default state, device lists, per-manager data and update-prompt
 * fields. It also creates the manager components and compares configurations.
 */
using UnityEngine;
using System.Collections.Generic;

public class Configuration
{
	public ApplicationManager.ApplicationState defaultState {get; private set;}
	public DeviceData[] useSystemSleepTimeout {get; private set;}
	public ManagerDataBase[] managersData;
	public bool updateAvailable;
	public string updatePromptImageURL = string.Empty;
	public int clearCacheIndex;
	public string[] comingSoonIAP{get; private set;}

	public Configuration(){}
	
	public Configuration (ManagerDataBase[] managersData)
	{
		this.managersData = managersData;
	}
	
	public bool UseSystemSleepTimeout()
	{
		// A null list, or one with no matching non-null device, returns false; the first match
		// returns true.
		if(useSystemSleepTimeout != null)
		{
			for(int i = 0; i < useSystemSleepTimeout.Length; i++)
			{
				if(useSystemSleepTimeout[i] != null && useSystemSleepTimeout[i].Matches)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Creates one manager per data entry, in array order, through each entry's Create with the
	/// given container.
	/// </summary>
	public List<ConfigurationBase> GetManagers(ApplicationManager container)
	{
		List<ConfigurationBase> managers = new List<ConfigurationBase>();
		
		for (int i = 0; i < managersData.Length; i++)
		{
			managers.Add(managersData[i].Create(container));
		}
		
		return managers;
	}
	
	/// <summary>
	/// Two configurations are equal when their manager data match element by element in order and
	/// their default states match; no other field is compared.
	/// </summary>
	public override bool Equals(object obj)
	{
		Configuration input = obj as Configuration;
		if(input == null)
		{
			return false;
		}
		
		if(managersData.Length != input.managersData.Length)
		{
			return false;
		}
		
		for(int i = 0; i < managersData.Length; i++)
		{
			if(!managersData[i].Equals(input.managersData[i]))
			{
				return false;
			}
		}
		
		return defaultState == input.defaultState;
	}
}
