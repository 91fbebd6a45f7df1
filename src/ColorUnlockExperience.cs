/*
 * Unlocks a magic crayon in the manifest on activation, matching unlockCrayonName against each
 * crayon's ItemID. Create makes an empty, inactive game object under the target and reports it,
 * and there is nothing to download. Activation logs crayon_unlock for a newly unlocked crayon and
 * crayon_already_unlocked for one already unlocked.
 */
using UnityEngine;

using System.Collections.Generic;

public class ColorUnlockExperience : AExperience 
{
  private string experienceName = string.Empty;

	// The color of the unlock is determined by the id name
  public string unlockCrayonName;
	
	public ColorUnlockExperience()
  {
  }

  public override string[] Downloads
  {
    get
    {
      return new string[0];
    }
  }

  public override string Redirect
  {
    get
    {
      // Returns experienceName, which starts as an empty string.
      return this.experienceName;
    }
  }

  protected override void DoDestory()
  {
    // No-op
  }

  protected override void DoActivate()
  {
    for (int i = 0; i < EvmevanManager.Instance.Manifest.MagicCrayons.Count; ++i)
    {
      // The match is exact and case-sensitive; only the first match is handled before the loop
      // breaks, and no match does nothing.
      if (EvmevanManager.Instance.Manifest.MagicCrayons[i].ItemID == this.unlockCrayonName)
      {
        // Matched
        if (!EvmevanManager.Instance.Manifest.MagicCrayons[i].IsUnlocked)
        {
          EvmevanManager.Instance.Manifest.MagicCrayons[i].ChangeLockStatus(true);
          this.analyticsExperience.LogExperienceCustomEvent("crayon_unlock", this.analyticsDefaultParams, new Dictionary<string, object>(){{ "name", EvmevanManager.Instance.Manifest.MagicCrayons[i].ItemID }});
        }
        else 
        {
          this.analyticsExperience.LogExperienceCustomEvent("crayon_already_unlocked", this.analyticsDefaultParams, new Dictionary<string, object>(){{ "name", EvmevanManager.Instance.Manifest.MagicCrayons[i].ItemID }});
          
          Debug.LogWarning("Color already unlocked.");
        }
        
        break;
      }
    }
  }
  
  private void PromptCallBack()
  {
    // Changes the menu state only when it is not already CrayonUnlockMode, so the same state is
    // not entered twice.
    if(UIManager.CurrentState != "CrayonUnlockMode") 
    {
      UIManager.ChangeMenuState("CrayonUnlockMode");
    }
  }
  
  private void CloseButtonCallBack()
  {
    // open assets menu
    if (UIManager.CurrentState != "AR") 
    {
      // Only when the UI is not in the AR state, the override is set and the application moves to
      // the Menu state.
      UIManager.OverrideMenuState = "BookSelect";
      ApplicationManager.Instance.ChangeState(ApplicationManager.ApplicationState.Menu);
    }
  }
  
  protected override void Create()
  {
    GameObject experience = new GameObject("Unlock " + this.experienceName);

    // Set parent
    experience.transform.parent = this.targetGameObject.transform;

    // Disable game object
    experience.SetActive(false);

    this.HandleExperienceCreated(experience);
  }
}
