// Stand-in for FingerGestures (the touch library): FingerGestures.SwipeDirection, FingerGestures.Finger and
// ContinuousGesturePhase. Written from the callers in src/; see README.
public class FingerGestures
{
	public enum SwipeDirection
	{
		Right,
		Left,
		Up,
		Down,
		UpperLeftDiagonal,
		UpperRightDiagonal,
		LowerRightDiagonal,
		LowerLeftDiagonal,
	}

	// One finger on the screen; the same object stands for the same finger index.
	public class Finger
	{
		static readonly Finger[] fingers = { new Finger(0), new Finger(1) };

		public readonly int Index;

		Finger(int index)
		{
			Index = index;
		}

		internal static Finger Get(int index)
		{
			return fingers[index];
		}
	}
}

public enum ContinuousGesturePhase
{
	Started,
	Updated,
	Ended,
}
