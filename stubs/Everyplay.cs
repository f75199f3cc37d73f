// Stand-in for Everyplay, the gameplay recorder: starting and stopping flip the recording state and
// raise their events; a stop writes a blank placeholder thumbnail. The screens it would open are logged.
using System;
using System.IO;
using UnityEngine;

public static class Everyplay
{
	public static event Action<bool> ReadyForRecording;
	public static event Action RecordingStarted;
	public static event Action RecordingStopped;
	public static event Action<string> ThumbnailReadyAtFilePath;
	static bool recording;

	public static void Initialize()
	{
		Debug.Log("Everyplay initialised");
		ReadyForRecording?.Invoke(true);
	}

	public static bool IsRecording() { return recording; }
	public static bool IsRecordingSupported() { return true; }

	public static void StartRecording()
	{
		recording = true;
		RecordingStarted?.Invoke();
	}

	public static void StopRecording()
	{
		recording = false;
		RecordingStopped?.Invoke();
		// A blank 2x2 bitmap: the file and info headers, then two rows of pixels padded to 8 bytes.
		string path = Path.Combine(Path.GetTempPath(), "everyplay_thumbnail.bmp");
		using(BinaryWriter w = new BinaryWriter(File.Create(path))) {
			w.Write(new[] { (byte)'B', (byte)'M' });
			foreach(int v in new[] { 70, 0, 54, 40, 2, 2, 0x180001, 0, 16, 0, 0, 0, 0 }) w.Write(v);
			w.Write(new byte[16]);
		}
		ThumbnailReadyAtFilePath?.Invoke(path);
	}

	public static void SetMetadata(string key, object value) { Debug.Log("Everyplay metadata " + key + " = " + value); }
	public static void Show() { Debug.Log("Everyplay: replay screen"); }
	public static void ShowSharingModal() { Debug.Log("Everyplay: sharing screen"); }
}
