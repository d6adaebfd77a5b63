/*
 * Calls the analytics singleton to start tracking and send a view, keeps the screen awake, then
 * loads the scene at levelPosition.
 */
using UnityEngine;


/// <summary>
/// Splash scene.
/// </summary>
public class SplashScene : MonoBehaviour
{

	private float timer = 0;
	private float DELAY_SPLASH = 1;
	public int levelPosition = 1;
	
	void OnGUI(){
	}

	void Start ()
	{
		AndroidGoogleAnalytics.instance.StartTracking ();
		AndroidGoogleAnalytics.instance.SetTrackerID ( "YOUR_TRACKER_ID" );
		AndroidGoogleAnalytics.instance.SendView ( "Splash Scene" );
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Update ()
	{
		timer += Time.deltaTime;
		
		// Time accumulates per frame, so the load happens on the first frame after more than one
		// second.
		if (timer > DELAY_SPLASH) {
			Application.LoadLevel (levelPosition);
		}
	}

}
