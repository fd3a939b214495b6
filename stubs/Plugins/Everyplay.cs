// Stand-in for Everyplay (a game video recording and sharing service). The service is not here: it
// answers that it is not supported, and nothing is recorded.
public static class Everyplay
{
	public enum FaceCamPreviewOrigin { TopLeft, TopRight, BottomLeft, BottomRight }

	public static bool IsSupported() { return false; }
	public static bool IsRecordingSupported() { return false; }
	public static bool IsRecording() { return false; }
	public static bool FaceCamIsVideoRecordingSupported() { return false; }
	public static bool FaceCamIsRecordingPermissionGranted() { return false; }
	public static void FaceCamRequestRecordingPermission() { }
	public static void FaceCamSetPreviewBorderWidth(int width) { }
	public static void FaceCamSetPreviewOrigin(FaceCamPreviewOrigin origin) { }
	public static void FaceCamSetPreviewScaleRetina(bool autoScale) { }
	public static void FaceCamStartSession() { }
	public static void FaceCamStopSession() { }
	public static void SetMaxRecordingMinutesLength(int minutes) { }
	public static void SetMetadata(string key, object val) { }
	public static void ShowSharingModal() { }
	public static void StartRecording() { }
	public static void StopRecording() { }
}
