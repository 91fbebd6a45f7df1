/*
 * Turns a set of IRotatorElement children around a circle from drag gestures and index requests.
 * DoFindElements collects the elements sorted by id and gives each a slot angle. It takes back a
 * per-element callback, chains it into rotateChildrenEvent, and sets the angle range from 0 down
 * to -(count-1) steps. Each write to the angle property clamps it, then notifies the children and
 * outside subscribers. Horizontal drags move the angle freely; on release or on SwitchToIndex, the
 * ChaseAngle coroutine springs it to a step multiple and then reports that horizontal scrolling
 * ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI.AppMenu.Carousel {
    /// <summary>Rotates UI element in a complete circle so they move around a radius. The UI Elements object which child this
    /// MonoBehavior instance reside should implement the IRotatorElement interface thought this class for it to be able to
    /// rotate them.</summary>
    /// <seealso cref="UI.AppMenu.Carousel"/>.
    public class Rotator : MonoBehaviour {
        [SerializeField]
        private float radius = 640;
        [SerializeField]
        private float _degreeStep = 25;
    
        /// <summary>
        /// Finger that started a tracked drag; -1 means none, and gestures from other fingers are
        /// ignored.
        /// </summary>
        private int fingerIndex = -1;
        private float maxAngle;
        /// <summary>
        /// Drag direction, decided on the first nonzero move of a drag; null until then and reset
        /// when the drag ends.
        /// </summary>
        private bool? horizontal = null;
        /// <summary>
        /// Drag pixels to degrees: widget width over the circle's diameter, e.g. width 1280 and
        /// radius 640 give 1, so a 10 pixel drag turns 10 degrees.
        /// </summary>
        private float widgetScale;
        private float halfStep;
        private float currentAngle = 0;
        private readonly HashSet<GameObject> gestureGos = new HashSet<GameObject>();
    
        [NonSerialized]
        public bool preventDrag;
    
        #region Event Properties
        /// <summary>
        /// The events start with an empty handler so they can be raised without null checks.
        /// </summary>
        private event System.Action<float> rotateChildrenEvent = angle => {};
        private event System.Action<float> externalRotateEvent = angle => {};
    
        private event System.Action<bool> horizontalScrollEventInternal = started => {};
    
        public event System.Action<float> rotateEvent {
            add {
                // Removing before adding keeps a handler from being registered twice; a new
                // subscriber is called at once with the current angle so it starts in sync.
                externalRotateEvent -= value;
                externalRotateEvent += value;
                externalRotateEvent(currentAngle);
            }

            remove {
                externalRotateEvent -= value;
            }
        }
    
        public event System.Action<bool> horizontalScrollEvent {
            add {
                horizontalScrollEventInternal -= value;
                horizontalScrollEventInternal += value;
            }
            
            remove {
                horizontalScrollEventInternal -= value;
            }
        }
        #endregion
    
        public float degreeStep {
            get {
                return _degreeStep;
            }
        }
    
        private float angle {
            get {
                return currentAngle;
            }
    
            set {
                // The range lets the angle overshoot either end by half a step, e.g. 4 elements
                // with 25 degree steps give maxAngle -75 and a range of -87.5 to 12.5.
                currentAngle = Mathf.Clamp(value, maxAngle - halfStep, halfStep);
                rotateChildrenEvent(currentAngle);
                externalRotateEvent(currentAngle);
            }
        }
    
        #region Methods
        public void FindElements() {
            // A zero-delay Invoke defers the scan, and the IsInvoking check merges every request
            // made before it runs into one scan.
            if (!IsInvoking("DoFindElements")) {
                Invoke("DoFindElements", 0);
            }
        }
    
        public void SwitchToIndex(int newIndex) {
            
            if (preventDrag) {
                // this disables the clicking to select card
                return;
            }
            
            StopCoroutine("ChaseAngle");
            // Element i rests at -i times the step, e.g. index 2 with 25 degree steps chases -50;
            // starting the coroutine by name lets the by-name StopCoroutine cancel a running
            // chase.
            StartCoroutine("ChaseAngle", newIndex * -_degreeStep);
        }
    
        public bool CurrentRotationIsAtRest() {
            // Exact float remainder test, so only angles landing exactly on step multiples count;
            // ChaseAngle snaps to its target, so a finished chase qualifies.
            return currentAngle % _degreeStep == 0;
        }
        #endregion
    
        #region MonoBehaviour
        private void Start() {
            UIWidget widget = transform.parent.gameObject.GetComponentInChildren<UIWidget>(true);
            widgetScale = widget.width / (radius * 2);
        }
    
        private void DoFindElements() {
            // Resetting the chain keeps callbacks from elements found in an earlier scan from
            // being called again.
            rotateChildrenEvent = angle => {};
    
            IRotatorElement[] interfaces = gameObject.GetInterfacesInChildren<IRotatorElement>();
            Array.Sort(interfaces, (oa1, oa2) => oa1.id.CompareTo(oa2.id));
    
            maxAngle = (interfaces.Length - 1) * -_degreeStep;
            halfStep = _degreeStep * 0.5f;
    
            for (int i = 0; i < interfaces.Length; i++) {
                Action<float> iaction;
                // Each element gets its index, the radius, a base angle of i times the step minus
                // 90, and SwitchToIndex as its select callback.
                interfaces[i].Init(i, radius, (i * _degreeStep) - 90, SwitchToIndex, out iaction);
    
                rotateChildrenEvent += iaction;
            }
    
            // Pushes the current angle so the newly found elements are placed at once.
            rotateChildrenEvent(currentAngle);
    
            gestureGos.Clear();
            // Drags only start on objects with a Collider under the parent, inactive ones
            // included, as found at scan time.
            foreach (Collider c in transform.parent.GetComponentsInChildren<Collider>(true)) {
                gestureGos.Add(c.gameObject);
            }
        }
    
        // OnDrag is called with DragGestures during continuous drag gestures
        private void OnDrag(DragGesture gesture) {
            if (preventDrag) {
                return;
            }
    
            FingerGestures.Finger finger = gesture.Fingers[0];
    
            if (gesture.Phase == ContinuousGesturePhase.Started) {
                // A drag that starts elsewhere is not tracked, and fingerIndex keeps its previous
                // value.
                if (!gestureGos.Contains(gesture.Selection)) {
                    return;
                }
                fingerIndex = finger.Index;
    
            }
            else if (fingerIndex == finger.Index) {
    
                if (gesture.Phase == ContinuousGesturePhase.Updated) {
                    if (gesture.DeltaMove.x != 0 || gesture.DeltaMove.y != 0) {
                        // Any movement cancels a running chase so the finger takes over.
                        StopCoroutine("ChaseAngle");
    
                        if (horizontal == null) {
                            horizontal = Mathf.Abs(gesture.DeltaMove.x) > Mathf.Abs(gesture.DeltaMove.y);
                            if (horizontal.Value) {
                                horizontalScrollEventInternal(true);
                            }
                        }
                        
                        // Once a drag is judged vertical it leaves the angle untouched until it
                        // ends.
                        if (horizontal.Value) {
                            angle += widgetScale * gesture.DeltaMove.x;
                        }
                    }
    
                }
                else if (gesture.Phase == ContinuousGesturePhase.Ended) {
                    // Snaps when the drag was horizontal or the angle sits between steps;
                    // otherwise it only forgets the drag.
                    if ((horizontal != null && horizontal.Value == true) || !CurrentRotationIsAtRest()) {
                        UpdateEndAngle();
                    }
                    else {
                        fingerIndex = -1;
                        horizontal = null;
                    }
                }
            }
        }
    
        private void UpdateEndAngle() {
            // a and b are the step multiples on either side, and the nearer is chased; e.g. step
            // 25 and angle -30 give r -5 (the remainder keeps the sign), a -25 and b -50, so -25
            // is chased, while angle -45 gives r -20 and chases -50.
            float r = angle % _degreeStep;
            float a = Mathf.Max(angle - r, maxAngle);
            float b = Mathf.Min(angle - _degreeStep - r, 0);
    
            StopCoroutine("ChaseAngle");
    
            if (angle - a < b - angle) {
                StartCoroutine("ChaseAngle", b);
            }
            else {
                StartCoroutine("ChaseAngle", a);
            }
    
            fingerIndex = -1;
            horizontal = null;
        }
    
        private IEnumerator ChaseAngle(float toAngle) {
            while (angle != toAngle) {
                // Springs toward the target each frame; within 0.5 degrees it snaps so that the
                // loop ends.
                float newAngle = NGUIMath.SpringLerp(angle, toAngle, 10, Time.deltaTime);
                if (Mathf.Abs(toAngle - newAngle) < 0.5f) {
                    // allow for spring lerp to stop short
                    newAngle = toAngle;
                }
                angle = newAngle;
                yield return new WaitForEndOfFrame();
            }
    
            // Raised only when a chase reaches its target, including chases from SwitchToIndex
            // with no drag; a chase stopped early does not raise it.
            horizontalScrollEventInternal(false);
        }
        #endregion
    }
}
