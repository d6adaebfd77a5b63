/*
 * Menu scene: Escape quits, Start reports a view to the analytics singleton, and the buttons open
 * the store listing or load build index 2.
 */
using UnityEngine;


public class MainMenuScene : MonoBehaviour {

	void OnGUI(){
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();	
		}
	}
	// Use this for initialization
	void Start () {

		AndroidGoogleAnalytics.instance.SendView( "MainMenu Scene" );
	}
	
	public void clickRateApp(){
		Application.OpenURL ("market://details?id="+"com.allavex.piratejewelsmania");		
	}
	
	public void startGame(){
		Application.LoadLevel (2);
	}

}
