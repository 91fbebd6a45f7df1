using UnityEngine;

// our sample reactor to illustrate how to control things
// with the ControlBegin, Control, ControlEnd receiver events

// this reactor will control the position of this object
// only call this if no rigidbody physics
public abstract class PositionControlReactorImpl : ControlReactorBase {
	// send one float value here
	public enum AxisName { All, X, Y, Z };
	public AxisName axis;
	
	// the speed of the control
	public float speed = 1.0f;
	
	// create limits
	public bool useLimits = true;
	/// <summary>
	/// Limits apply to localPosition, so they are in the parent's space.
	/// </summary>
	public Vector3 min = new Vector3 (-100, -100, -100);
	public Vector3 max = new Vector3 (100, 100, 100);
	
	// send one float value here
	public override void Control(float val) {	
		// With All, the same change goes to every axis; val 0.5 at speed 2 adds 1 to x, y and z.
		float change = val*speed;
		
		Vector3 currentPosition = transform.localPosition;
		
		switch(axis){
		case AxisName.All:
			currentPosition.x += change;
			currentPosition.y += change;
			currentPosition.z += change;
		break;
		
		case AxisName.X:
			currentPosition.x += change;
		break;
		
		case AxisName.Y:
			currentPosition.y += change;
		break;
		
		case AxisName.Z:
			currentPosition.z += change;
		break;
		}
		
		// limit the position with the min, max
		if(useLimits){
			// Lower bounds are checked before upper ones, so if a min exceeds its max the max
			// wins.
			if(currentPosition.x < min.x)
				currentPosition.x = min.x;
			
			if(currentPosition.y < min.y)
				currentPosition.y = min.y;
			
			if(currentPosition.z < min.z)
				currentPosition.z = min.z;
			
			if(currentPosition.x > max.x)
				currentPosition.x = max.x;
			
			if(currentPosition.y > max.y)
				currentPosition.y = max.y;
			
			if(currentPosition.z > max.z)
				currentPosition.z = max.z;
		}
		
		// set the new position
		transform.localPosition = currentPosition;
	}
}
