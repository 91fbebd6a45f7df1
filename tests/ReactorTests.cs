using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static UIScene;

// The behaviour framework: touches (TouchStandIn) raise FingerGestures gestures, triggers turn them into
// fires and controls, and the app's reactors act on the object. The objects are built as SelfieMode builds
// the selfie character (AttachBaseBehaviors, AttachYAxisRotation); the intro's paging and the carousel run in the
// booted app's views.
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

	// The app from its local configuration with the scene's UI, on a first run unless the intro was shown; ended on
	// Dispose.
	sealed class App : IDisposable
	{
		public App(bool introShown, int port = 8642)
		{
			AppScene.Prepare(port);
			if (introShown)
				PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
			AppScene.Create(true);
			UIScene.Create();
		}

		public void Dispose()
		{
			AppScene.End();
		}
	}

	// The intro of a first run, its first page left out by the configuration.
	[Fact]
	public void SwipesPageTheIntro()
	{
		using (new App(false))
		{
			Func<string, bool> shows = page => EngineLoop.RunUntil(() =>
			{
				Transform root = GameObject.Find("Element Root").transform;
				return string.Join(",", Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name).Where(n => n.StartsWith("Intro Page"))) == "Intro Page " + page + "(Clone)";
			}, 10f);
			Assert.True(Shows("Intro"));
			Assert.True(shows("2"));

			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Left);
			Assert.True(shows("3"));
			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Left);
			EngineLoop.RunFrames(30);
			Assert.True(shows("3"));
			// A swipe up or down pages nowhere.
			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Up);
			EngineLoop.RunFrames(30);
			Assert.True(shows("3"));
			TouchStandIn.Swipe(center, FingerGestures.SwipeDirection.Right);
			Assert.True(shows("2"));
		}
	}

	// The carousel under the main menu with its card columns (the backend serves the card stream); the front column
	// stands at the centre of the carousel.
	[Fact]
	public void HorizontalDragTurnsTheCarouselToTheNearestColumn()
	{
		using (var backend = new Backend())
		using (new App(true, backend.Port))
		{
			Assert.True(Shows("Splash"));
			Assert.True(UICamera.Click(GameObject.Find("Element Root/Splash(Clone)/Start Button")));
			Assert.True(Shows("StandardMenu"));
			Assert.True(UICamera.Click(GameObject.Find("Element Root/StandardMenu(Clone)/Carousel Button")));
			Assert.True(Shows("CarouselMenu"));
			Func<string, float> away = column => GameObject.Find("Element Root/Carousel(Clone)/Rotator/" + column + "/Card Column(Clone)").transform.localPosition.magnitude;
			Assert.True(EngineLoop.RunUntil(() => away("0 Spawner Discover") < 0.01f && away("1 Spawner Favorites") > 1f, 5f));

			TouchStandIn.Drag(center, center + new Vector2(0f, -30f), 4);
			EngineLoop.RunFrames(60);
			Assert.True(away("0 Spawner Discover") < 0.01f);

			TouchStandIn.Drag(center, center + new Vector2(-30f, 0f), 4);
			EngineLoop.RunFrames(60);
			Assert.True(away("1 Spawner Favorites") < 0.01f);
		}
	}
}
