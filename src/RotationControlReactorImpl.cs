using UnityEngine;

// our sample reactor to illustrate how to control things
// with the ControlBegin, Control, ControlEnd receiver events

// this reactor will control the orientation of this object (uses rotate function)
// do not call this if rigidbody physics
public abstract class RotationControlReactorImpl : ControlReactorBase {
	/// <summary>
	/// When true, the axis follows the AR camera's axes in world space instead of the object's
	/// local axes.
	/// </summary>
	public bool cameraRelative;
	private GameObject arCamera;
	
	// send one float value here
	public float speed = 1.0f; // speed - deg/sec
	public enum AxisName { X, Y, Z };
	public AxisName axis = AxisName.Y;
    private Vector3 axisVector = Vector3.up;

    /// <summary>
    /// The axis vector is fixed here, so changing axis after Awake has no effect unless
    /// cameraRelative is set.
    /// </summary>
    void Awake()
    {
        switch (axis)
        {
            case AxisName.X:
                axisVector = Vector3.right;
                break;
            case AxisName.Y:
                axisVector = Vector3.up;
                break;
            case AxisName.Z:
                axisVector = Vector3.forward;
                break;
        }
    }
	
	// send one float value here
	public override void Control(float val) {
        if (!cameraRelative)
        {
            // Rotate with a vector takes Euler degrees in local space; val is scaled by speed
            // here.
            this.transform.Rotate(axisVector * speed * val);
        } else
        {
	        // The camera lookup is cached, but repeats each call while no object named
	        // BasicARCamera exists, and the rotation is skipped.
	        if(arCamera == null)
				arCamera = GameObject.Find("BasicARCamera");
			
			if(arCamera == null)
				return;
			
			switch(axis)
	        {
	            case AxisName.X:
	                axisVector = arCamera.transform.right;
	                break;
	            case AxisName.Y:
	                axisVector = arCamera.transform.up;
	                break;
	            case AxisName.Z:
	                axisVector = arCamera.transform.forward;
	                break;
	        }
	
			this.transform.Rotate( axisVector , speed * val, Space.World);
		}
	}
}
