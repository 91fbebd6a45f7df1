using System;
using System.IO;
using System.Linq;
using UI.AppMenu.Carousel;
using UnityEngine;
using Xunit;

// The behaviour framework: touches (TouchStandIn) raise FingerGestures gestures, triggers turn them into
// fires and controls, and the app's reactors act on the object. The objects are built as SelfieMode builds
// the selfie character (AttachBaseBehaviors, AttachYAxisRotation).
public class ReactorTests
{
	static readonly Vector2 center = new Vector2(640f, 360f);
	static readonly Vector2 aside = new Vector2(100f, 100f);

	// A main camera 10 units in front of an object at the origin, which fills the screen's centre.
	static GameObject Scene(string name, params Type[] parts)
	{
		TestRun.Start();
		var cam = new GameObject("Selfie Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		return new GameObject(name, parts);
	}

	[Fact]
	public void TouchFiresAndReleaseFiresTheReleaseReactors()
	{
		GameObject character = Scene("Character", typeof(BoxCollider), typeof(MeshRenderer));
		var red = new Material(Shader.Find("Diffuse"));
		var swap = character.AddComponent<ChangeMaterialReactor>();
		swap.objects = new[] { character };
		swap.materials = new[] { red };
		var animator = character.AddComponent<Animator>();
		var wave = character.AddComponent<AnimatorReactor>();
		wave.speed = 2f;
		var flag = character.AddComponent<BoolLogicBase>();
		flag.value = true;
		wave.AddBool("wave", flag);
		var trigger = character.AddComponent<TouchAndReleaseTrigger>();
		trigger.fires.Add(swap);
		trigger.releaseReactors.Add(wave);
		EngineLoop.Frame(0.02f);

		TouchStandIn.Tap(aside);
		Assert.NotSame(red, character.renderer.sharedMaterial);

		TouchStandIn.Drag(center, center + new Vector2(0f, 50f), 2);
		Assert.Same(red, character.renderer.sharedMaterial);
		Assert.True(animator.GetBool("wave"));
		Assert.Equal(2f, animator.speed);
	}

	[Fact]
	public void DragAsideTurnsTheCharacterDragOnItDoesNotAndPinchScalesIt()
	{
		GameObject character = Scene("Character", typeof(BoxCollider), typeof(MeshRenderer));
		var turn = character.AddComponent<RotationControlReactor>();
		turn.speed = -1f;
		var drag = character.AddComponent<DragTrigger>();
		drag.controls.Add(turn);
		drag.controlMin = -5f;
		drag.controlMax = 5f;
		drag.movementTolerance = 5f;
		drag.direction = DragTriggerImpl.DirectionName.Horizontal;
		var touch = character.AddComponent<TouchAndReleaseTrigger>();
		var disabler = character.AddComponent<EnableDisableComponentReactor>();
		var enabler = character.AddComponent<EnableDisableComponentReactor>();
		disabler.disableComponents.Add(drag);
		enabler.enableComponents.Add(drag);
		touch.fires.Add(disabler);
		touch.releaseReactors.Add(enabler);
		var scale = character.AddComponent<ScaleControlReactor>();
		scale.speed = 0.015f;
		var pinch = character.AddComponent<PinchTrigger>();
		pinch.controls.Add(scale);
		pinch.controlMin = -7.5f;
		pinch.controlMax = 7.5f;
		pinch.minDistance = 0.5f;
		EngineLoop.Frame(0.02f);

		// Ten steps of 10 pixels, each clamped to 5, at -1 degree per pixel.
		TouchStandIn.Drag(aside, aside + new Vector2(100f, 0f), 10);
		Assert.Equal(310f, character.transform.eulerAngles.y, 2);

		TouchStandIn.Drag(center, center + new Vector2(100f, 0f), 10);
		Assert.Equal(310f, character.transform.eulerAngles.y, 2);
		Assert.True(drag.enabled);

		// Ten steps of 10 pixels, each clamped to 7.5, at 0.015 per pixel.
		TouchStandIn.Pinch(center, 100f, 10);
		Assert.Equal(2.125f, character.transform.localScale.x, 3);
	}

	[Fact]
	public void DragOnTheCharacterMovesItAndFreesItsBodyOnRelease()
	{
		GameObject character = Scene("Character", typeof(BoxCollider), typeof(MeshRenderer));
		character.layer = 11;
		Rigidbody body = character.AddComponent<Rigidbody>();
		body.isKinematic = true;
		var trigger = character.AddComponent<DragObjectTrigger>();
		var move = character.AddComponent<DragAndDropReactor>();
		trigger.controls.Add(move);
		trigger.rayCastLayerMask = 1 << 11;
		move.x = true;
		move.z = true;
		move.movementSpeed = 60000f;
		EngineLoop.Frame(0.02f);

		TouchStandIn.Drag(aside, aside + new Vector2(200f, 0f), 4);
		Assert.Equal(Vector3.zero, character.transform.position);

		// 200 pixels of a 720-pixel-high view 60 degrees high, 10 units away: 3.21 units.
		TouchStandIn.Drag(center, center + new Vector2(200f, 0f), 4);
		Assert.InRange(character.transform.position.x, 3.19f, 3.22f);
		Assert.Equal(0f, character.transform.position.z, 3);
		Assert.False(body.isKinematic);
	}

	[Fact]
	public void TrackballKeepsTheTouchedPointUnderTheFinger()
	{
		GameObject character = Scene("Character", typeof(SphereCollider));
		character.transform.localScale = Vector3.one * 4f;
		var trigger = character.AddComponent<DragObjectTrigger>();
		var ball = character.AddComponent<VectorRotationReactor>();
		ball.useFixedRadius = false;
		trigger.controls.Add(ball);
		EngineLoop.Frame(0.02f);

		// The front of the sphere (radius 2) is touched, and the finger moves 50 pixels right: the
		// ray there meets the plane through the centre at x 0.80, and the sphere at z -1.83.
		TouchStandIn.Drag(center, center + new Vector2(50f, 0f), 5);
		Vector3 touched = character.transform.rotation * new Vector3(0f, 0f, -2f);
		Assert.Equal(0.80f, touched.x, 2);
		Assert.Equal(0f, touched.y, 2);
		Assert.Equal(-1.83f, touched.z, 2);
	}

	// The intro as its view holds it: the queue of pages, with the recognizers in a child.
	[Fact]
	public void SwipesPageTheIntro()
	{
		TestRun.Start();
		string root = Resources.root;
		Resources.root = Path.Combine(Application.dataPath, "Resources");
		Directory.CreateDirectory(Resources.root);
		File.WriteAllText(Path.Combine(Resources.root, "Intro.prefab"), "{ \"name\": \"Intro\", \"components\": [ { \"type\": \"DraggableViewQueue\", \"fields\": { \"views\": [ { \"elements\": [\"Page 1\"] }, { \"elements\": [\"Page 2\"] } ] } } ], \"children\": [ { \"name\": \"Gestures\", \"components\": [ { \"type\": \"SwipeRecognizer\" }, { \"type\": \"DragRecognizer\" } ] } ] }");
		foreach (string page in new[] { "Page 1", "Page 2" })
			File.WriteAllText(Path.Combine(Resources.root, page + ".prefab"), "{ \"name\": \"" + page + "\", \"components\": [ { \"type\": \"ViewElement\" } ] }");
		try
		{
			UnityEngine.Object.Instantiate(Resources.Load("Intro"));
			Func<string> shown = () =>
			{
				EngineLoop.RunFrames(3);
				return string.Join(",", GameObject.Find("Element Root").GetComponentsInChildren<ViewElement>().Select(e => e.name));
			};
			Assert.Equal("Page 1(Clone)", shown());

			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Left);
			Assert.Equal("Page 2(Clone)", shown());
			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Left);
			Assert.Equal("Page 2(Clone)", shown());
			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Right);
			Assert.Equal("Page 1(Clone)", shown());
		}
		finally
		{
			Resources.root = root;
		}
	}

	public class Column : MonoBehaviour, IRotatorElement
	{
		public string id { get { return name; } }

		public void Init(int index, float radius, float localAngle, Action<int> switchIndex, out Action<float> rotateMethod)
		{
			rotateMethod = angle => { };
		}
	}

	// The carousel as its view holds it: a widget with a collider to drag on, and under it the Rotator
	// with its recognizer, raycaster and three columns (25 degrees apart, one degree per pixel).
	[Fact]
	public void HorizontalDragTurnsTheCarouselToTheNearestColumn()
	{
		GameObject carousel = Scene("Carousel", typeof(UIWidget), typeof(BoxCollider));
		carousel.GetComponent<UIWidget>().width = 1280;
		var rotator = new GameObject("Rotator", typeof(Rotator), typeof(DragRecognizer), typeof(ScreenRaycaster));
		rotator.transform.parent = carousel.transform;
		for (int i = 0; i < 3; i++)
			new GameObject("Column " + i, typeof(Column)).transform.parent = rotator.transform;
		float angle = 0f;
		rotator.GetComponent<Rotator>().rotateEvent += a => angle = a;
		rotator.GetComponent<Rotator>().FindElements();
		EngineLoop.RunFrames(2);

		TouchStandIn.Drag(center, center + new Vector2(0f, -40f), 4);
		Assert.Equal(0f, angle);

		TouchStandIn.Drag(center, center + new Vector2(-40f, 0f), 4);
		EngineLoop.RunFrames(60);
		Assert.Equal(-50f, angle);
	}
}
