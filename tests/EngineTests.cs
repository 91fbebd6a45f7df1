/*
 * Each test builds its own objects on a fresh run. Holder round-trips through the four converters,
 * and EnableHomeButton, LoadingSpinner and OnPausedTexture are driven by activation, frames and
 * pause messages.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The first files in the build: the JSON converters of Unity's structs and three small behaviours.
public class FirstFilesTests
{
	/// <summary>
	/// Writing and reading share these settings, so each struct goes through the same converter
	/// both ways.
	/// </summary>
	static readonly JsonSerializerSettings settings = new JsonSerializerSettings
	{
		Converters = new List<JsonConverter> { new ColorConverter(), new RectConverter(), new Vector4Converter(), new Matrix4x4Converter() }
	};

	class Holder
	{
		public List<Color> colors;
		public Rect rect;
		public Vector4 region;
		public Matrix4x4 pose;
		/// <summary>
		/// This field is declared last, so its value shows the reader stayed in step after the
		/// struct fields.
		/// </summary>
		public string after;
	}

	[Fact]
	public void UnityStructsRoundTripThroughTheirConverters()
	{
		var holder = new Holder
		{
			colors = new List<Color> { new Color(0.5f, 0.25f, 1f, 1f), default(Color), Color.red },
			rect = new Rect(1f, 2f, 3f, 4f),
			region = new Vector4(0.1f, 0.2f, 0.3f, 0.4f),
			pose = Matrix4x4.TRS(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f), Vector3.one),
			after = "kept"
		};
		Holder read = JsonConvert.DeserializeObject<Holder>(JsonConvert.SerializeObject(holder, settings), settings);
		Assert.Equal(holder.colors, read.colors);
		Assert.Equal(holder.rect, read.rect);
		Assert.Equal(holder.region, read.region);
		Assert.Equal(holder.pose, read.pose);
		Assert.Equal("kept", read.after);

		// An all-zero matrix goes as JSON null, and the fields after it still read.
		Holder zero = JsonConvert.DeserializeObject<Holder>(JsonConvert.SerializeObject(new Holder { after = "kept" }, settings), settings);
		Assert.Equal("kept", zero.after);
	}

	[Fact]
	public void HomeButtonShowsOnlyAfterTheIntroWasSeen()
	{
		TestRun.Start();
		var item = new GameObject("Home");
		var host = new GameObject("Menu");
		// The host is inactive while the component is added, so menuItem is set before the
		// behaviour runs on activation.
		host.SetActive(false);
		host.AddComponent<EnableHomeButton>().menuItem = item;
		host.SetActive(true);
		Assert.False(item.activeSelf);

		PlayerPrefs.SetInt("showedIntro", 1);
		var again = new GameObject("Menu again");
		again.SetActive(false);
		again.AddComponent<EnableHomeButton>().menuItem = item;
		again.SetActive(true);
		// Only the new activation, made after the key is set, shows the item.
		Assert.True(item.activeSelf);
	}

	[Fact]
	public void SpinnerTurnsWhileEnabledAndStopsWhenDisabled()
	{
		TestRun.Start();
		var go = new GameObject("Spinner");
		go.AddComponent<LoadingSpinner>().speed = 10f;
		EngineLoop.RunFrames(5, 0.02f);
		float turned = go.transform.eulerAngles.z;
		Assert.NotEqual(0f, turned);

		go.SetActive(false);
		EngineLoop.RunFrames(5, 0.02f);
		// While inactive no frame turns the spinner, so the angle stays put.
		Assert.Equal(turned, go.transform.eulerAngles.z);
	}

	[Fact]
	public void PausedTextureHidesTheBackgroundForItsFramesAfterResume()
	{
		TestRun.Start();
		var background = new GameObject("Background");
		var fix = new GameObject("Fix").AddComponent<OnPausedTexture>();
		fix.background = background;
		fix.frames = 3;

		EngineLoop.SendApplicationPause(true);
		Assert.True(background.activeSelf);
		EngineLoop.SendApplicationPause(false);
		// The resume hides the background at once; with frames at 3 it stays hidden for two more
		// frames and shows again on the third.
		Assert.False(background.activeSelf);
		EngineLoop.RunFrames(2);
		Assert.False(background.activeSelf);
		EngineLoop.RunFrames(1);
		Assert.True(background.activeSelf);
	}
}
