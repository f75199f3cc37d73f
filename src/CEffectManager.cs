using UnityEngine;

public enum enumEffect
{
	destroyBlock,
	destroyBlockFever,
	miss,
	bomb,
	rainbowStar,
	upAllBlock,
	guide,
	finger,
	enterFever,
};

public class CEffectManager : MonoBehaviour
{
	Object[] effectRes = new Object[9];

	public static CEffectManager GetInstance()
	{
		GameObject obj = GameObject.Find("EffectManager");
		return obj.GetComponent<CEffectManager>();
	}

	// Effect sets 1..3 hold one prefab for each enumEffect.
	public void LoadAsset(int set)
	{
		for(int i = 0; i < effectRes.Length; i++) {
			effectRes[i] = Resources.Load("Prefabs/EffectSet" + set + "/" + (enumEffect)i);
		}
	}

	public void CreateEffect(enumEffect effect, Vector3 pos, GameObject parent, float lifeTime)
	{
		Place(effectRes[(int)effect], pos, parent, lifeTime);
	}

	// The block of this set and colour turning into the next colour.
	public void CreateEffect(int blockSet, int colour, Vector3 pos, GameObject parent, float lifeTime)
	{
		Place(Resources.Load("Prefabs/BlockSet" + (blockSet + 1) + "/effect_" + colour), pos, parent, lifeTime);
	}

	// A lifeTime below 0 keeps the effect until it is destroyed.
	void Place(Object res, Vector3 pos, GameObject parent, float lifeTime)
	{
		GameObject obj = (GameObject)Instantiate(res, pos, Quaternion.identity);
		if(parent != null) {
			obj.transform.parent = parent.transform;
		}
		if(lifeTime >= 0.0f) {
			Destroy(obj, lifeTime);
		}
	}
}
