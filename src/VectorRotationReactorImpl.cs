using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// reactor vector control
//
// talks to control trigger and receives vector trigger val
public abstract class VectorRotationReactorImpl : VectorControlReactorBase {
	// enable interia when you drag a lot
	public float			smoothDamping = 10.0f;
	/// <summary>
	/// With inertia on, every update eases the rotation toward the last target currR.
	/// </summary>
	public bool				useInertia = true;
	
	// v2.2
	public bool				useSmoothRotation = false;
	
	// v3.0 radius used for trackball calculation
	public bool				constrainToAxis = false;
	public Vector3			constrainAxis = Vector3.up;
	public bool				useFixedRadius = true;
	public bool             calcRadiusFromCollider = true;
	public float			fixedRadius = 5.0f;
	private float			raycastDist = 1000.0f;
	
	private Vector3				dragPosition;
	
	// v3.0
	private Vector3				dragDiff;
	/// <summary>
	/// Trackball radius in world units; 0 until set in ActivateBehavior or InitTrackball.
	/// </summary>
	private float				radius = 0.0f;
	// v3.0 start and end to calculate vector between mouse down and up
	private Vector3				startDrag = Vector3.zero;
	private Vector3				endDrag = Vector3.zero;
	// 3.0 rotations for startup and interim
	private Quaternion			downR;
	private Quaternion			currR;
	// 3.0 camera
	private Camera				cam;
	// 3.0: for radius children/gameobject matching id and order of children
	static private Dictionary<string, int> xz;
	
	/// <summary>
	/// Radius is fixed once here only when useFixedRadius is true; otherwise it is set at each drag
	/// start.
	/// </summary>
	protected override void ActivateBehavior() {
		base.ActivateBehavior();
		
		if(useFixedRadius) {
			radius = calcRadiusFromCollider ? GetRadiusFromCollider() : fixedRadius;
		}
		
		// Camera.main is cached; MapToSphere and InitTrackball need this to have run first.
		cam = Camera.main;
	}
	
	public override void UpdateBehavior() {
		base.UpdateBehavior();
		
		// smooth damping from update
		if(useInertia) {
			transform.rotation = Quaternion.Lerp(transform.rotation, currR, Time.deltaTime * smoothDamping);
		}
	}
	
	public override void ControlBegin(VectorControlTriggerBase trigger) {
		// v3.0 update radius when object scales during interaction
		if(!useFixedRadius) {
			InitTrackball();
		}		
		
		// Rotation at drag start; each Control call rotates from this, not from the current
		// rotation, so steps do not accumulate error.
		downR = transform.rotation;
		// The start point is read from the mouse, while later points come from the trigger vector.
		dragPosition = Input.mousePosition;
		startDrag = MapToSphere(dragPosition);
	}	
	
	public override void Control(VectorControlTriggerBase trigger, Vector3 vector) {
		// v3.0 trackball logic
		dragPosition = vector;
		endDrag = MapToSphere(dragPosition);
		// The axis is perpendicular to both sphere points and the angle is in degrees, as
		// AngleAxis expects.
		Vector3 cross = Vector3.Cross(startDrag, endDrag).normalized;
		float angle = Vector3.Angle(startDrag, endDrag);
		
		Quaternion quatA = Quaternion.AngleAxis(angle, cross);
		
		// get new rotation via the quaternion
		currR = quatA * downR;
		
		// smooth or direct		
		if(useSmoothRotation) {
			transform.rotation = Quaternion.Lerp(transform.rotation, currR, Time.deltaTime * smoothDamping);
		}else{		
			transform.rotation = currR;
		}
	}
	
	public override void ControlEnd(VectorControlTriggerBase trigger) {	
	}
	
	// INTERNAL METHODS ----------
	
	// v3.0 update the radius for trackball
	private void InitTrackball() {
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;
        
        // get radius from target's parent scale down
		if(collider.Raycast(ray, out hitInfo, raycastDist)) {
            radius = Vector3.Distance(hitInfo.point, transform.position);
		}
	}

	// v3.0 
	// camera2sphere function from arview-1.5.3 beta source/JRTrackball.cpp
    private Vector3 MapToSphere(Vector3 position) {
        Ray ray = cam.ScreenPointToRay(position);
		
		// construct a plane to find a point to normalize
		Vector3 camNorm = (transform.position - cam.transform.position).normalized;
		
		// A plane through the object centre facing the camera; the ray's hit on it is then lifted
		// onto the sphere.
		Plane viewPlane = new Plane(camNorm, transform.position);
		
		// use a raycast and a plane to draw the "waist" of the object
 		float enter = 0.0f;
		viewPlane.Raycast(ray, out enter);
		
        // get new point on plane
        Vector3 planePoint = ray.GetPoint(enter);
 
		// squareDist = the squared distance from the center of the sphere
		//              to the new point on the plane.
		float squareDist = (planePoint - transform.position).sqrMagnitude;
		
		// check outside sphere or on surface
		if(squareDist < radius * radius) {
			// Points inside the radius are pushed toward the camera; points outside are pulled
			// onto the sphere's edge.
			float nonRadius = Mathf.Sqrt(radius * radius - squareDist);
			planePoint -= camNorm * nonRadius;
		} else {
			Vector3 inverseUnit = (planePoint - transform.position).normalized;
			planePoint = (transform.position) + inverseUnit * radius;
		}

        if(constrainToAxis){
			// Removing the component along constrainAxis leaves only rotation around that axis.
			return ConstrainVector(planePoint - transform.position);
		}
        return (planePoint - transform.position).normalized;
    }

	private float GetRadiusFromCollider() {
		// Matches on the collider's type name; any other collider type falls back to fixedRadius.
		switch(collider.GetType().ToString()) {
			case "UnityEngine.BoxCollider":
				BoxCollider col = ((BoxCollider)collider);
				// Half the diagonal of the scaled box; a unit box at scale 1 gives about 0.87.
				return Vector3.Scale(col.size, transform.localScale).magnitude * 0.5f;
			case "UnityEngine.SphereCollider":
				SphereCollider scol = ((SphereCollider)collider);
				Vector3 sv = transform.localScale;
				return Mathf.Max(sv.x, Mathf.Max(sv.y, sv.z)) * scol.radius;
			default:
				return fixedRadius; // default from property
		}
    }
	
	// from Wikipedia: Trackball
    private Vector3 ConstrainVector(Vector3 vector){
        // Assumes constrainAxis is unit length; otherwise the projection is scaled wrongly.
        vector = vector - constrainAxis * Vector3.Dot(constrainAxis, vector);

        return vector.normalized;
    }
}
