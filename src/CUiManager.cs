/*
 * Keeps one UI screen alive at a time: SetUI destroys the current UiObject, instantiates the
 * prefab for the requested mode and parents it under the child named Camera.
 */
using UnityEngine;

public class CUiManager : MonoBehaviour {
	public GameObject TitleUI;
	public GameObject ReadyUI;
	public GameObject GameUI;
	public GameObject ResultUI;
	public GameObject CiUI;
	public GameObject UiObject;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetUI(UiMode _mode) {
		if(UiObject != null) {
			Destroy(UiObject);
		}

		if(_mode == UiMode.UM_TITLE) {
			UiObject = Instantiate(TitleUI) as GameObject;
		}
		if(_mode == UiMode.UM_READY) {
			UiObject = Instantiate(ReadyUI) as GameObject;
		}
		if(_mode == UiMode.UM_GAME) {
			UiObject = Instantiate(GameUI) as GameObject;
		}
		if(_mode == UiMode.UM_RESULT) {
			UiObject = Instantiate(ResultUI) as GameObject;
		}
		if(_mode == UiMode.UM_CI) {
			UiObject = Instantiate(CiUI) as GameObject;
		}

		// The manager must have a child named Camera; resetting local position and scale after
		// reparenting keeps the screen centred at its own size.
		GameObject uiCam = transform.FindChild("Camera").gameObject;
		UiObject.transform.parent = uiCam.transform;
		UiObject.transform.localPosition = Vector3.zero;
		UiObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
}
