/*
 * Each test calls FreshEngine, builds one GameObject with NGUI components and checks its label
 * text or clicks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The app's UI helpers that run on the NGUI stand-in alone.
public class NguiAppTests
{
	static void FreshEngine()
	{
		EngineLoop.Reset();
		// Each test gets a random temporary folder as every application path and the resources
		// root, so no files carry over.
		string dir = Path.Combine(Path.GetTempPath(), "ngui-app-" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		Application.persistentDataPath = Application.temporaryCachePath = Application.dataPath = dir;
		Resources.root = dir;
	}

	[Fact]
	public void LocalizedLabelShowsItsKeyInTheCurrentLanguageAndFollowsALanguageChangeWhenShownAgain()
	{
		FreshEngine();
		Localization.Set("English", new Dictionary<string, string> { { "ok", "OK" } });
		GameObject go = new GameObject("Label");
		UILabel label = go.AddComponent<UILabel>();
		go.AddComponent<UILocalizeAndSetFont>().key = "ok";
		EngineLoop.RunFrames(2);
		Assert.Equal("OK", label.text);

		go.SetActive(false);
		Localization.Set("Hebrew", new Dictionary<string, string> { { "ok", "אישור" } });
		// The language changes while the label is inactive, and re-enabling it must pick up the
		// new text.
		go.SetActive(true);
		Assert.Equal("אישור", label.text);
	}

	[Fact]
	public void DragOnAPromptButtonWithDragBasedClickNotificationClicksOnlyWhenShort()
	{
		FreshEngine();
		GameObject go = new GameObject("Button");
		PromptButton button = go.AddComponent<PromptButton>();
		button.buttonID = 2;
		go.AddComponent<DragBasedClickNotification>();
		var clicked = new List<int>();
		button.OnButtonClicked += clicked.Add;

		// A 200 unit drag must not click; a 2 unit drag clicks once, reporting buttonID 2.
		UICamera.Drag(go, new Vector2(200f, 0f));
		Assert.Empty(clicked);
		UICamera.Drag(go, new Vector2(2f, 0f));
		Assert.Equal(new[] { 2 }, clicked);
	}
}
