using UnityEngine;

/// <summary>
/// Logs Everyplay recording events and keeps the path of the last thumbnail.
/// </summary>
public class CEveryPlayHelperClass : MonoBehaviour 
{
	private string thumbnailPath;

	void Awake() 
	{
		Everyplay.ReadyForRecording += OnReadyForRecording;
		Everyplay.RecordingStarted += RecordingStartedDelegate;
		Everyplay.RecordingStopped += RecordingStoppedDelegate;
		Everyplay.ThumbnailReadyAtFilePath += ThumbnailReadyAtFilePathDelegate;
	}
	
	/// <summary>
	/// Removes every handler added in Awake, so the static Everyplay events keep no reference to a
	/// destroyed component.
	/// </summary>
	void OnDestroy() 
	{
		Everyplay.ReadyForRecording -= OnReadyForRecording;
		Everyplay.ThumbnailReadyAtFilePath -= ThumbnailReadyAtFilePathDelegate;
		Everyplay.RecordingStarted -= RecordingStartedDelegate;
		Everyplay.RecordingStopped -= RecordingStoppedDelegate;
	}
	
	public void OnReadyForRecording(bool enabled) 
	{
		if(enabled) {
		}
	}
	
	public void RecordingStartedDelegate() 
	{
		Debug.Log("Recording was started");
	}

	public void RecordingStoppedDelegate() 
	{
		Debug.Log("Recording ended");
	}
	
	public void ThumbnailReadyAtFilePathDelegate(string path) 
	{
		// A thumbnail is now ready at the wanted path.
		Debug.Log("Thumbnail ready: " + path);
		
		// Save current path as string so it can be used to load the texture
		thumbnailPath = path;
	}
}
