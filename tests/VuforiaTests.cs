using System.IO;
using UnityEngine;
using Vuforia;
using Xunit;

public class VuforiaTests
{
	// The AR camera's scripts (src/Vuforia): the QCAR behaviour sets the app's behaviour factory, a loaded dataset
	// gives one ImageTargetBehaviour per page, and WireframeTrackableEventHandler shows the page's content while
	// the host holds the page in front of the started camera.
	[Fact]
	public void WireframeHandlerShowsContentWhileThePageIsInView()
	{
		EngineLoop.Reset();
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "QCAR"));
		Application.streamingAssetsPath = dir;
		File.WriteAllText(Path.Combine(dir, "QCAR", "Book.xml"),
			"<QCARConfig><Tracking><ImageTarget name=\"page1\" size=\"200 150\" /><ImageTarget name=\"page2\" size=\"200 150\" /></Tracking></QCARConfig>");
		new GameObject("ARCamera").AddComponent<QCARBehaviour>();
		EngineLoop.RunFrames(1);

		ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
		DataSet dataSet = tracker.CreateDataSet();
		Assert.True(dataSet.Load("Book"));
		tracker.ActivateDataSet(dataSet);
		tracker.Start();
		CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_DEFAULT);
		CameraDevice.Instance.Start();

		GameObject page = GameObject.Find("page1");
		Assert.Equal(new Vector2(200, 150), page.GetComponent<ImageTargetBehaviour>().GetSize());
		page.AddComponent<WireframeTrackableEventHandler>();
		GameObject content = new GameObject("content");
		content.transform.parent = page.transform;
		Renderer renderer = content.AddComponent<MeshRenderer>();
		renderer.enabled = false;
		EngineLoop.RunFrames(1);

		CameraStandIn.ShowTarget("page1");
		EngineLoop.RunFrames(1);
		Assert.True(renderer.enabled);

		CameraStandIn.HideTarget("page1");
		EngineLoop.RunFrames(1);
		Assert.False(renderer.enabled);
	}
}
