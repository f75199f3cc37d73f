/*
 * Plays one-shot sound effects by instantiating prefabs loaded in Start and destroying each after
 * its lifetime, and keeps at most one background-music instance, tracked by prefab name. Other
 * code reaches it through GetInstance, which finds the object named "SoundManager".
 */
using UnityEngine;

public enum enumSound
{
	touch,
	touchMiss,
	touchCombo,
	lessTime,
};

public class CSoundManager : MonoBehaviour {
	GameObject curBgmObject;
	/// <summary>
	/// Indexed by enumSound, so the load order in Start must match the enum order.
	/// </summary>
	Object[] res = new Object[4];
	string curBgmPrefabName = string.Empty;

	// Use this for initialization
	void Start () 
	{
		res[0] = Resources.Load("Sound/sndPrefab_Touch");
		res[1] = Resources.Load("Sound/sndPrefab_MissTouch");
		res[2] = Resources.Load("Sound/sndPrefab_ComboTouch");
		res[3] = Resources.Load("Sound/sndPrefab_LessTime");
	}

	public static CSoundManager GetInstance()
	{
		GameObject obj = GameObject.Find("SoundManager");
		return obj.GetComponent<CSoundManager>();
	}

	public void Play(enumSound snd, Vector3 pos, float lifeTime = 2.0f)
	{
		GameObject sndObj = (GameObject)Instantiate(res[(int)snd], pos, Quaternion.identity);
		Destroy(sndObj, lifeTime);
	}

	public void PlayBGM(string prefabName)
	{
		// Asking for the music already playing keeps it running; otherwise the old instance is
		// destroyed first.
		if(0 == curBgmPrefabName.CompareTo(prefabName)) {
			return;
		}

		StopBGM();
		curBgmObject = (GameObject)Instantiate(Resources.Load(prefabName));
		curBgmPrefabName = prefabName;
	}

	public void StopBGM()
	{
		if(curBgmObject != null) {
			Destroy(curBgmObject);
			curBgmObject = null;
			curBgmPrefabName = string.Empty;
		}
	}

	public void PauseBGM(bool flag)
	{
		if(curBgmObject == null) { return; }

		AudioSource as_bgm  = curBgmObject.GetComponent<AudioSource>();
		if(flag == true) {
			as_bgm.Pause();
		}
		else {
			as_bgm.Play();
		}
	}
}
