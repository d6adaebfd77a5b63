// Stand-in for the AndroidGoogleAnalytics plug-in: an analytics service, not rebuilt. Each call is
// logged, so a run shows what is reported.
using UnityEngine;

public class AndroidGoogleAnalytics {

	public static AndroidGoogleAnalytics instance = new AndroidGoogleAnalytics();

	public void StartTracking() {
		Debug.Log("Analytics: tracking started");
	}

	public void SetTrackerID(string trackerID) {
		Debug.Log("Analytics: tracker " + trackerID);
	}

	public void SendView(string view) {
		Debug.Log("Analytics: view " + view);
	}
}
