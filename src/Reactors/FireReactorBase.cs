using UnityEngine;

// The base of the reactors that act once per fire: a trigger calls Fire for each reactor in its fires
// (or releaseReactors) list. The experience the reactor belongs to hands it its ExperienceHandler through
// iExperienceHandlerSubscriber once the experience's object is created.
public abstract class FireReactorBase : MonoBehaviour, iExperienceHandlerSubscriber
{
	// The handler of the experience this reactor belongs to; null until one is handed over.
	protected ExperienceHandler handler;

	public abstract void Fire();

	// Called from some reactors' Awake to join their experience. The experience hands its handler to
	// every reactor in its object, registered or not (AExperience.HandleExperienceCreated), so there is
	// nothing left to register with.
	protected void Register()
	{
	}

	// Called once, before the reactor's first frame.
	protected virtual void ActivateBehavior()
	{
	}

	public void SetExperienceHandler(System.Object obj)
	{
		handler = obj as ExperienceHandler;
		if (obj != null && handler == null)
		{
			Debug.LogWarning(GetType().ToString() + " [" + GetInstanceID() + " ]- Not an experience handler: " + obj.GetType());
		}
	}

	protected void Log(string message)
	{
		Debug.Log(message);
	}

	void Start()
	{
		ActivateBehavior();
	}
}
