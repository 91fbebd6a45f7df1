// Stand-in for the phone's native video player (VideoPlayerHelper, driven by src/MediaPlayer.cs through
// src/AVideoPlayerHelper.cs): it loads a file and reports its state and position as a player would, on
// the engine's clock, and plays nothing. The length is read from the file where that is plain (a WAV
// header, or the movie header of an MP4/M4A/MOV file); otherwise it is unknown (0) and playing never
// reaches the end. Written from the callers in src/; see README.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class VideoPlayerHelper : AVideoPlayerHelper
{
	string fileName;
	MediaState state = MediaState.NOT_READY;
	float length;
	float position;

	// While playing, the position is the one at the start plus the engine time since.
	bool playing;
	float playStartPosition;
	float playStartTime;

	public override bool SetFilename(string filename)
	{
		fileName = filename;
		return true;
	}

	public override bool Init()
	{
		state = MediaState.NOT_READY;
		return true;
	}

	public override bool Deinit()
	{
		playing = false;
		position = 0f;
		state = MediaState.NOT_READY;
		return true;
	}

	public override bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
	{
		if (!string.IsNullOrEmpty(filename))
			fileName = filename;
		playing = false;
		if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
		{
			state = MediaState.ERROR;
			return false;
		}
		length = ReadLength(fileName);
		position = Clamp(seekPosition);
		state = MediaState.READY;
		if (playOnTextureImmediately)
			Play(false, position);
		return true;
	}

	public override MediaState GetStatus()
	{
		Advance();
		return state;
	}

	bool Loaded
	{
		get { return state != MediaState.NOT_READY && state != MediaState.ERROR; }
	}

	// Anything loaded plays on a texture here.
	public override bool IsPlayableOnTexture()
	{
		return Loaded;
	}

	public override bool SetVideoTextureID(int textureID)
	{
		return true;
	}

	public override float GetLength()
	{
		return length;
	}

	public override bool Play(bool fullScreen, float seekPosition)
	{
		if (!Loaded)
			return false;
		position = Clamp(seekPosition);
		playing = true;
		playStartPosition = position;
		playStartTime = Time.time;
		state = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
		if (fullScreen)
			UnityEngine.Debug.Log("Device: video full screen: " + fileName);
		return true;
	}

	public override bool Pause()
	{
		Advance();
		if (!Loaded)
			return false;
		playing = false;
		state = MediaState.PAUSED;
		return true;
	}

	public override bool SeekTo(float position)
	{
		if (!Loaded)
			return false;
		this.position = Clamp(position);
		playStartPosition = this.position;
		playStartTime = Time.time;
		return true;
	}

	public override float GetCurrentPosition()
	{
		Advance();
		return position;
	}

	public override bool SetVolume(float value)
	{
		return true;
	}

	public override MediaState UpdateVideoData()
	{
		Advance();
		return state;
	}

	public override void OnPause()
	{
		if (playing)
			Pause();
	}

	void Advance()
	{
		if (!playing)
			return;
		position = playStartPosition + (Time.time - playStartTime);
		if (length > 0f && position >= length)
		{
			position = length;
			playing = false;
			state = MediaState.REACHED_END;
		}
	}

	float Clamp(float seconds)
	{
		seconds = Mathf.Max(0f, seconds);
		return length > 0f ? Mathf.Min(seconds, length) : seconds;
	}

	// Seconds, or 0 when the file does not say plainly.
	static float ReadLength(string path)
	{
		try
		{
			byte[] data = File.ReadAllBytes(path);
			if (data.Length >= 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
				return WaveLength(data);
			int mvhd = IndexOf(data, Encoding.ASCII.GetBytes("mvhd"));
			if (mvhd >= 4)
				return MovieLength(data, mvhd + 4);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("Device: video player: cannot read " + path + ": " + e.Message);
		}
		return 0f;
	}

	// Chunks after the 12-byte header: "fmt " gives the bytes per second, "data" the size.
	static float WaveLength(byte[] data)
	{
		uint byteRate = 0;
		for (int i = 12; i + 8 <= data.Length; )
		{
			string id = Encoding.ASCII.GetString(data, i, 4);
			uint size = BitConverter.ToUInt32(data, i + 4);
			if (id == "fmt " && i + 16 <= data.Length)
				byteRate = BitConverter.ToUInt32(data, i + 16);
			else if (id == "data")
				return byteRate > 0 ? (float)size / byteRate : 0f;
			i += 8 + (int)size + (int)(size & 1);
		}
		return 0f;
	}

	// The movie header box: version, flags, then (32-bit or 64-bit) times, time scale and duration, big-endian.
	static float MovieLength(byte[] data, int at)
	{
		if (at + 32 > data.Length)
			return 0f;
		bool wide = data[at] == 1;
		int scaleAt = at + 4 + (wide ? 16 : 8);
		uint timeScale = (uint)BigEndian(data, scaleAt, 4);
		ulong duration = BigEndian(data, scaleAt + 4, wide ? 8 : 4);
		return timeScale > 0 ? (float)((double)duration / timeScale) : 0f;
	}

	static ulong BigEndian(byte[] data, int at, int count)
	{
		ulong value = 0;
		for (int i = 0; i < count && at + i < data.Length; i++)
			value = (value << 8) | data[at + i];
		return value;
	}

	static int IndexOf(byte[] data, byte[] pattern)
	{
		for (int i = 0; i + pattern.Length <= data.Length; i++)
		{
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j])
				j++;
			if (j == pattern.Length)
				return i;
		}
		return -1;
	}
}
