using UnityEngine;

/// <summary>
/// Title-card screen that moves to TitleMode after a countdown or a button press.
/// </summary>
public class CCiUI : MonoBehaviour 
{
	float ciTime;

	// Use this for initialization
	void Start () 
	{
		ciTime = 3.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once the three seconds run out, NextMode is called on every frame while this stays
		// active.
		if(ciTime > 0.0f) {
			ciTime -= Time.smoothDeltaTime;
		}
		else {
			NextMode();
		}
	}

	void NextMode()
	{
		GameObject obj = GameObject.Find("ModeControl");
		if(obj != null) {
			obj.SendMessage("Set", "TitleMode");
		}
	}

	public void OnNextBtn()
	{
		NextMode();
	}
}
