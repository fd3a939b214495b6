/*
 * Waits until this object's animation stops playing. It then shows the options button, hides
 * itself and restarts the Everyplay recording with a one-minute cap.
 */
using UnityEngine;


public class momentButton:MonoBehaviour{
	private bool				isDone = false;
	public GameObject 			optionsBtn;
	void Update()
	{
		if(gameObject.activeSelf && !animation.isPlaying && !isDone)
		{
			isDone					= true;
			optionsBtn.SetActive(true);
			gameObject.SetActive(false);
			isDone					= false;
            Everyplay.StopRecording();
            Everyplay.SetMaxRecordingMinutesLength(1);
            Everyplay.StartRecording();
		}
	}
}
