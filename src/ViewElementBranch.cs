/*
 * Manages named view branches under a trunk transform. Each branch is a created GameObject whose
 * leaf elements are shown by a ViewTransition targeting the branch's name. Setting elements on a
 * branch that is mid-transition rebuilds it. A branch whose transition finishes with no leaves
 * removes itself from the dictionary and destroys its object. CloseAllBranches empties every
 * branch and waits for the dictionary to drain before calling back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ViewElementBranch : MonoBehaviour
{
	/// <summary>
	/// Each SubBranch reports its own removal through removeFromTrunkMethod, which the owner sets
	/// to RemoveBranch.
	/// </summary>
	private class SubBranch
	{
		public readonly string name;
		
		private System.Action<string> finishedMethod = null;
		private System.Action<SubBranch> removeFromTrunkMethod = null;
		
		private ViewTransition currentTransition = null;
		private bool destroyed = false;

		private string[] leafs = new string[0];

		public SubBranch(string name, Transform transform, Transform parent, System.Action<SubBranch> removeFromTrunkMethod)
		{
			this.name = name;
			this.transform = transform;
			this.transform.name = this.name;
			this.transform.parent = parent;
			this.removeFromTrunkMethod = removeFromTrunkMethod;

            transform.MakeLocalIdentity();
        }

        public Transform transform { get; private set; }

		/// <summary>
		/// Assigning ends any running transition first. Once destroyed, new transitions are
		/// dropped, and a non-null one starts playing right away with CheckBranch as its finish
		/// handler.
		/// </summary>
		public ViewTransition transition
		{
			get { return(currentTransition); }
			set
			{
				ClearTransition();

				if(!destroyed)
				{
					currentTransition = value;

					if(currentTransition != null)
					{
						currentTransition.on_finished = CheckBranch;
						currentTransition.Play(false);
					}
				}
			}
		}
		
		public void Destroy()
		{
			ClearTransition();
            
            if (transform != null)
			{
				// Unity destroys the object at the end of the frame, so clearing the name keeps a
				// lookup by the branch name from finding it until then.
				transform.name = string.Empty;
				GameObject.Destroy(transform.gameObject);
				transform = null;
				
				RemoveFromTrunk();
			}
		}

		public int leafCount { get { return(leafs.Length); } }

		public void SetLeafs(string[] leafNames, System.Action<string> finishedMethod)
		{
			leafs = leafNames != null ? leafNames : new string[0];
			this.finishedMethod = finishedMethod;
		}
		
		private void ClearTransition()
		{
			if(currentTransition != null)
			{
				// currentTransition is cleared before End(), so if End fires on_finished,
				// CheckBranch sees no current transition and returns without acting.
				ViewTransition transition = currentTransition;
				currentTransition = null;

                transition.End();
                transition.on_finished = null;
                transition = null;
			}
		}
		
		private void RemoveFromTrunk()
		{
			if(removeFromTrunkMethod != null)
			{
				// The callback is cleared before it runs, so the RemoveBranch, Destroy,
				// RemoveFromTrunk cycle stops after one pass.
				System.Action<SubBranch> method = removeFromTrunkMethod;
				removeFromTrunkMethod = null;
				method(this);
			}
		}
		
		private void CheckBranch()
		{
			if (currentTransition == null)
				return;
			
			currentTransition.on_finished = null;
			currentTransition = null;
            
            if(!destroyed)
			{
				// An empty leaf list means the branch was closed: it leaves the dictionary,
				// finishedMethod runs once with the branch name, and the GameObject is destroyed.
				// With leaves the branch stays and only the callback runs.
				if(leafs.Length == 0)
					destroyed = true;
				
				if(destroyed)
					RemoveFromTrunk();
				
				System.Action<string> method = finishedMethod;
				finishedMethod = null;
				
				if(method != null)
					method(name);
			}
			
			if(destroyed)
				Destroy();
		}
	}

	private Dictionary<string, SubBranch> branches = new Dictionary<string, SubBranch>();
	private Transform branchTrunk;

	public Transform GetBranchTransform(string branchName)
	{
		return(HasBranch(branchName) ? GetBranch(branchName).transform : null);
	}
	
	public void CloseBranch(string branchName)
	{
		SetBranchElements(branchName, new string[0]);
	}

	public void SetBranchElements(string branchName, string[] elements)
	{
		SetBranchElements(branchName, elements, null);
	}

	public void SetBranchElementsImmediate(string branchName, string[] elements)
	{
        if (ViewElementLoadingStatus.Disabled)
            return;

        SubBranch subBranch = GetBranch(branchName);
		
		subBranch = ClearSubBranchTransitions(subBranch);
		subBranch.SetLeafs(elements, null);
		subBranch.transition = ViewTransition.Prepare(View.FromElements(elements), ViewTransition.Intent.Immediate, subBranch.name);
	}

	public void SetBranchElements(string branchName, string[] elements, System.Action<string> finishedMethod)
	{
        if (ViewElementLoadingStatus.Disabled)
            return;

        SubBranch subBranch = GetBranch(branchName);
		
		// A branch still in transition is destroyed and rebuilt under the same name and parent, so
		// the new view never plays over a half-finished one.
		subBranch = ClearSubBranchTransitions(subBranch);
		subBranch.SetLeafs(elements, finishedMethod);
		subBranch.transition = ViewTransition.Prepare(View.FromElements(elements), ViewTransition.Intent.Forward, subBranch.name);
	}

	public void SetBranchElements(string branchName, string[] elements, System.Action<string> finishedMethod, string trunkName)
	{
        if (ViewElementLoadingStatus.Disabled)
            return;

        SubBranch subBranch = GetBranch(branchName, trunkName);
		
		subBranch = ClearSubBranchTransitions(subBranch);
		subBranch.SetLeafs(elements, finishedMethod);
		subBranch.transition = ViewTransition.Prepare(View.FromElements(elements), ViewTransition.Intent.Forward, subBranch.name);
	}
	
	public bool HasBranch(string branchName)
	{
		return(branches.ContainsKey(branchName));
	}
	
	public void CloseAllBranches(System.Action finishedMethod)
	{
		// Restarting by name cancels an earlier close-all; a null callback becomes an empty
		// delegate so the coroutine can call it unchecked.
		StopCoroutine("ProcessCloseAllBranches");
		StartCoroutine("ProcessCloseAllBranches", finishedMethod != null ? finishedMethod : delegate() { } );
	}

    protected virtual void DoOnEnable() { }

	private void OnEnable()
	{
		// Default branches are parented under this object; DoOnEnable is the subclass hook run
		// after that.
		branchTrunk = this.transform;
		
        DoOnEnable();
    }

	private SubBranch ClearSubBranchTransitions(SubBranch subBranch)
	{
		if(subBranch != null &&
			subBranch.transition != null)
		{
			string name = subBranch.name;
			Transform trunk = subBranch.transform.parent;
			RemoveBranch(subBranch);
			subBranch = GetBranch(name, trunk);
		}
		
		return(subBranch);
	}

	private IEnumerator ProcessCloseAllBranches(System.Action finishedMethod)
	{
		// Copied to an array because closing branches can remove them from the dictionary while it
		// is being walked.
		SubBranch[] branchArray = branches.Values.ToArray();

		foreach(SubBranch branch in branchArray)
		{
			this.SetBranchElements(branch.name, new string[0]);
		}

		//Wait for all branches to close
		while(branches.Count > 0)
			yield return new WaitForEndOfFrame();
		
		//Call out callback function
		finishedMethod();
	}

	private SubBranch GetBranch(string branchName)
	{
		return(GetBranch(branchName, branchTrunk));
	}

	private SubBranch GetBranch(string branchName, string trunkName)
	{
		GameObject trunk = GameObject.Find(trunkName);

		// A missing trunk only logs; a new branch is then created at the scene root.
		if(!trunk)
        {
			Utilities.Log.Warning("ViewElementBranch: GetBranch: Could not locate the desired branch");
        }

		return(GetBranch(branchName, trunk ? trunk.transform : null));
	}
	
	private SubBranch GetBranch(string branchName, Transform trunk)
	{
		//ONLY CREATE A NEW SUBBRANCH
		if(!branches.ContainsKey(branchName))
		{
			//Create new branch
			Transform newBranch = new GameObject().transform;
			branches.Add(branchName, new SubBranch(branchName, newBranch, trunk, RemoveBranch));
		}
		
		// An existing branch is returned as it is, keeping its first parent even when another
		// trunk is passed.
		return(branches[branchName]);
	}

	private void RemoveBranch(SubBranch subBranch)
	{
		if(subBranch == null)
			return;
		
		// The name check keeps a second removal of the same branch harmless, and Destroy does no
		// more than clear transitions after its first call because the transform is then null.
		if(!string.IsNullOrEmpty(subBranch.name) && branches.ContainsKey(subBranch.name))
		{
			branches.Remove(subBranch.name);
		}
		
		subBranch.Destroy();
	}
}
