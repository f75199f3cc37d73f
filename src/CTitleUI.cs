using UnityEngine;

public class CTitleUI : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnStartBtn() {
		GameObject modeControl = GameObject.Find("ModeControl");
		// Switches to the lobby through ModeControl, and does nothing if that object is absent.
		if(modeControl != null) {
			modeControl.SendMessage("Set", "ReadyMode");
		}
	}

	public void OnMoreGameBtn() {
		Application.OpenURL("http://www.moregames.example");
	}
}
