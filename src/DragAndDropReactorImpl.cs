/*
 * Drags this object along the axes enabled by x, y and z. Each Control call projects the cursor
 * onto a plane that faces the camera and passes through the object. It then moves the object by
 * how far that projected point moved since the last call, at most movementSpeed times the frame
 * time. ControlBegin resets the first-sample flag so a new drag does not jump, and the
 * engage/disengage receivers switch the rigidbody's physics off and on.
 */
using UnityEngine;

public abstract class DragAndDropReactorImpl : VectorControlReactorBase {
	private enum Axis { X, Y, Z }; 	
	
	public bool x;
	public bool y;
	public bool z;	
	public float movementSpeed;
	
	//Private Var
	private Vector3 newPosition;
	private Plane hitPlane;
	private Vector3 previousCursorPosition;
	/// <summary>
	/// While true, a Control call only records the cursor point; the flag is cleared after all
	/// enabled axes run.
	/// </summary>
	private bool firstTimeCatchCursorPosition = true;
		
	public override void ControlBegin(VectorControlTriggerBase trigger) {
		firstTimeCatchCursorPosition = true;	
	}
		
	public override void Control(VectorControlTriggerBase trigger, Vector3 vector) {
		CalculateWorldCordinates(vector);	
	}	
	
	//Main function
	void CalculateWorldCordinates(Vector3 _input){
		
		if(!x && !y && !z){
			Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- Axis not selected on: " + gameObject.name);
			return;
		}
			
		// Made kinematic so physics does not act while the transform is set directly.
		if(rigidbody != null) rigidbody.isKinematic = true;
			
		if(x) DragMovement(Axis.X, _input);
		if(y) DragMovement(Axis.Y, _input);
		if(z) DragMovement(Axis.Z, _input);
		firstTimeCatchCursorPosition = false;
	}
	
	//FUNCTIONS
	
	void DragMovement(Axis axis, Vector3 input){
		hitPlane.SetNormalAndPosition(Camera.main.transform.forward, transform.position);		
		Ray ray = Camera.main.ScreenPointToRay(input);		
		float dist;		
		hitPlane.Raycast(ray,out dist);		
		Vector3 hitPoint = ray.GetPoint(dist);
		
		// Only this axis's component changes, so each axis call moves the object along that axis
		// alone. Example: with x only, the hit x going from 2.0 to 2.5, movementSpeed 10 and
		// deltaTime 0.02, the object moves 0.2 this call.
		switch (axis){
			case Axis.X: newPosition.x = hitPoint.x; break;
			case Axis.Y: newPosition.y = hitPoint.y; break;
			case Axis.Z: newPosition.z = hitPoint.z; break;	
		}	
			
		if(firstTimeCatchCursorPosition) {
			previousCursorPosition = newPosition;
		}else{
			transform.position = Vector3.MoveTowards(transform.position, transform.position + (newPosition - previousCursorPosition), movementSpeed * Time.deltaTime);
			previousCursorPosition = newPosition;
		}	
	}
	
	/// <summary>
	/// Kinematic and asleep, the body stops reacting to forces while the object is engaged.
	/// </summary>
	void DisengageRigiBody(){
	//Rigibody.isKinematic =  TRUE > has not collision responses
		if( gameObject.GetComponent<Rigidbody>() != null){
			gameObject.rigidbody.isKinematic = true;
	        gameObject.rigidbody.Sleep();
		}
	}
	
	/// <summary>
	/// Restores physics and wakes the body so it reacts as soon as it is released.
	/// </summary>
	void EngageRigiBody(){		
	//Rigibody.isKinematic =  FALSE > has collision responses
		if( gameObject.GetComponent<Rigidbody>() != null) {
			gameObject.rigidbody.isKinematic = false;
	        gameObject.rigidbody.WakeUp();
		}
	}
					
	//receivers
	void ObjectEngaged(){
		LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() + "]- " + gameObject.name + " Engaged");
		DisengageRigiBody();
	}
	
	void ObjectDisengaged(){
		LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() + "]- " + gameObject.name + " Disengaged");
		EngageRigiBody();
	}
}
