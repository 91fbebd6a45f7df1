using UnityEngine;

// our sample reactor to illustrate how to control things
// with the ControlBegin, Control, ControlEnd receiver events

// this reactor will control the scale of this object
// only call this if no rigidbody physics
public abstract class ScaleControlReactorImpl : ControlReactorBase {
	// send 1 float value here
	public enum AxisName { All, X, Y, Z };
	public AxisName axis;
	
	// the speed of the control
	public float speed = 1.0f;
	
	// clamp scaling of content
	public float maxScale = 100.0f;
	public float minScale = 0.1f;
	
	// send one float value here
	public override void Control(float val) {
		float change = val*speed;
		
		// Works from world scale, then converts back to local below so limits hold regardless of
		// parent scale.
		Vector3 currentScale = transform.lossyScale;
		
		switch(axis){
		case AxisName.All:
			currentScale.x += change;
			currentScale.y += change;
			currentScale.z += change;
		break;
		
		case AxisName.X:
			currentScale.x += change;
		break;
		
		case AxisName.Y:
			currentScale.y += change;
		break;
		
		case AxisName.Z:
			currentScale.z += change;
		break;
		}
		
		// limit the scale with the min, max
		if(currentScale.x < minScale)
			currentScale.x = minScale;
		
		// minScale is applied first, so maxScale wins if the two overlap.
		if(currentScale.y < minScale)
			currentScale.y = minScale;
		
		if(currentScale.z < minScale)
			currentScale.z = minScale;
		
		if(currentScale.x > maxScale)
			currentScale.x = maxScale;
		
		if(currentScale.y > maxScale)
			currentScale.y = maxScale;
		
		if(currentScale.z > maxScale)
			currentScale.z = maxScale;

		// adjust with scene graph since we are using world scale.
		if(transform.parent != null){

			// set the new scale
			transform.localScale = new Vector3(currentScale.x / transform.parent.lossyScale.x, currentScale.y / transform.parent.lossyScale.y, currentScale.z / transform.parent.lossyScale.z);

		}else{
			// set the new scale
			transform.localScale = currentScale;
		}
	}
}
