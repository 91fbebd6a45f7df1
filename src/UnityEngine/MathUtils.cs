/*
 * Reshapes a progress value with easing curves and maps progress onto a quadratic Bezier curve.
 * EaseLerp applies one chosen curve repeatedly, and BezierLerp blends three points. Neither keeps
 * state, so an eased value can be passed straight into BezierLerp.
 */
namespace UnityEngine
{
  public static class MathUtils
  {
    public enum EaseType
    {
      In,
      Out,
      InOut
    }
    
    public static float EaseLerp(float lerp, EaseType easeType, int steps = 1)
    {
      // Negative steps yield 0, while zero steps return lerp unchanged.
      if (steps < 0)
      {
        return 0;
      }

      // Each pass feeds its output back in, so In with 0.5 over two steps gives about 0.293, then
      // 0.104.
      for (int i = 0; i < steps; ++i)
      {
        if (easeType == EaseType.In)
        {
          lerp = Mathf.Lerp(0, 1, 1-Mathf.Cos(lerp*Mathf.PI*0.5f));
        }
        else if (easeType == EaseType.Out)
        {
          lerp = Mathf.Lerp(0, 1, Mathf.Sin(lerp*Mathf.PI*0.5f));
        }
        else
        {
          lerp = Mathf.SmoothStep(0, 1, lerp);
        }

      }

      return lerp;
    }

    public static Vector3 BezierLerp(Vector3 startOfCurve, Vector3 endOfCurve, Vector3 bezierCurveControlPoint, float lerp)
    {
      // Clamp between 0 and 1
      lerp = Mathf.Clamp01(lerp);

      float inverseLerp = 1.0f - lerp;
      float t2 = lerp * lerp;
      float inverseT2 = inverseLerp * inverseLerp;

      // At lerp 0.5 the start, control and end weights are 0.25, 0.5 and 0.25.
      return new Vector3( 
        inverseT2 * startOfCurve.x + 2f * lerp * inverseLerp * bezierCurveControlPoint.x + t2 * endOfCurve.x,
        inverseT2 * startOfCurve.y + 2f * lerp * inverseLerp * bezierCurveControlPoint.y + t2 * endOfCurve.y,
        inverseT2 * startOfCurve.z + 2f * lerp * inverseLerp * bezierCurveControlPoint.z + t2 * endOfCurve.z );
    }
  }
}
