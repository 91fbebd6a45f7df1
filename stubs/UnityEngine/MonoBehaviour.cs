// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, its messages called by reflection in
// Unity's order, coroutines, Invoke and the yield instructions. Written from the callers in src/; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs behaviour messages and coroutines by reflection: FindMessage caches per type and name
	/// the first instance method with at most one parameter, searching up the base types short of
	/// MonoBehaviour, and Message invokes it and starts any IEnumerator it returns as a coroutine.
	/// Each Coroutine steps its enumerators as a stack, so a yielded IEnumerator runs inline, and
	/// Ready resumes it by what was last yielded: null a frame later, WaitForSeconds by Time.time,
	/// another Coroutine once finished, WWW or AsyncOperation once isDone, WaitForEndOfFrame only
	/// in the end-of-frame pass. The awakeCalled and onEnableCalled flags keep Awake, OnEnable,
	/// OnDisable and OnDestroy to at most one call per state change.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	// A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		object waitingFor;
		int resumeFrame;
		float resumeTime;
		int endOfFrameFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (finished)
				return false;
			if (waitingFor is WaitForEndOfFrame)
				return endOfFrame && Time.frameCount >= endOfFrameFrame;
			if (endOfFrame)
				return false;
			if (waitingFor == null)
				return Time.frameCount >= resumeFrame;
			if (waitingFor is WaitForSeconds)
				return Time.time >= resumeTime;
			Coroutine other = waitingFor as Coroutine;
			if (other != null)
				return other.finished;
			WWW www = waitingFor as WWW;
			if (www != null)
				return www.isDone;
			AsyncOperation op = waitingFor as AsyncOperation;
			if (op != null)
				return op.isDone;
			return Time.frameCount >= resumeFrame;
		}

		internal void Step()
		{
			while (!finished)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (finished)
					return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0)
						Stop();
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				waitingFor = yielded;
				resumeFrame = Time.frameCount + 1;
				endOfFrameFrame = EngineLoop.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				WaitForSeconds wait = yielded as WaitForSeconds;
				if (wait != null)
					resumeTime = Time.time + wait.seconds;
				return;
			}
		}

		internal void Stop()
		{
			finished = true;
			stack.Clear();
		}
	}

	public class MonoBehaviour : Behaviour
	{
		const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal bool awakeCalled;
		internal bool startCalled;
		internal bool onEnableCalled;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<EngineLoop.Invocation> invocations = new List<EngineLoop.Invocation>();

		internal static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			lock (messageCache)
			{
				if (!messageCache.TryGetValue(type, out methods))
					messageCache[type] = methods = new Dictionary<string, MethodInfo>();
				MethodInfo method;
				if (methods.TryGetValue(name, out method))
					return method;
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethods(MessageFlags | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
						.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
					if (method != null)
						break;
				}
				methods[name] = method;
				return method;
			}
		}

		// Calls a message if this behaviour has it; true when it has.
		internal bool Message(string name, object argument = null)
		{
			MethodInfo method = FindMessage(GetType(), name);
			if (method == null)
				return false;
			ParameterInfo[] parameters = method.GetParameters();
			// A message whose argument does not fit (two libraries' OnDrag) is an error, not a throw.
			if (parameters.Length == 1 && argument != null && !parameters[0].ParameterType.IsInstanceOfType(argument))
			{
				Debug.LogError("Failed to call function " + name + " of class " + GetType().Name + ": the argument is a " + argument.GetType().Name);
				return true;
			}
			object[] args = parameters.Length == 0 ? null : new[] { argument };
			object result;
			try
			{
				result = method.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
				StartCoroutine(routine);
			return true;
		}

		internal bool HasMessage(string name)
		{
			return FindMessage(GetType(), name) != null;
		}

		// The object became active in the hierarchy (or this was added to an active object).
		internal void Activate()
		{
			if (!awakeCalled)
			{
				awakeCalled = true;
				Message("Awake");
				if (destroyed || !gameObject.activeInHierarchy)
					return;
			}
			if (enabled && !onEnableCalled)
			{
				onEnableCalled = true;
				EngineLoop.Register(this);
				Message("OnEnable");
			}
		}

		internal void Deactivate()
		{
			StopAllCoroutines();
			if (onEnableCalled)
			{
				onEnableCalled = false;
				Message("OnDisable");
			}
		}

		internal override void EnabledChanged(bool value)
		{
			if (!awakeCalled || gameObject == null || !gameObject.activeInHierarchy || !gameObject.IsInScene)
				return;
			if (value && !onEnableCalled)
			{
				onEnableCalled = true;
				EngineLoop.Register(this);
				Message("OnEnable");
			}
			else if (!value && onEnableCalled)
			{
				onEnableCalled = false;
				Message("OnDisable");
			}
		}

		internal override void DestroyComponent(bool wasActive)
		{
			if (destroyed)
				return;
			StopAllCoroutines();
			CancelInvoke();
			if (onEnableCalled)
			{
				onEnableCalled = false;
				Message("OnDisable");
			}
			if (awakeCalled)
				Message("OnDestroy");
			destroyed = true;
		}

		// Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (gameObject == null || !gameObject.activeInHierarchy || destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine, methodName);
			coroutines.Add(coroutine);
			EngineLoop.AddCoroutine(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutineNamed(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutineNamed(methodName, value, true);
		}

		// As in Unity, a coroutine that takes a parameter cannot be started by name without a value.
		Coroutine StartCoroutineNamed(string methodName, object value, bool hasValue)
		{
			MethodInfo method = FindMessage(GetType(), methodName);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType) || (!hasValue && method.GetParameters().Length > 0))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutine((IEnumerator)method.Invoke(this, args), methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.Where(c => c.routine == routine).ToList())
				c.Stop();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToList())
				c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
				c.Stop();
			coroutines.Clear();
		}

		// Invoke

		public void Invoke(string methodName, float time)
		{
			invocations.Add(new EngineLoop.Invocation(methodName, Time.time + time));
			EngineLoop.Register(this);
		}

		public void CancelInvoke()
		{
			invocations.Clear();
		}

		public bool IsInvoking(string methodName)
		{
			return invocations.Any(i => i.methodName == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
