using UnityEngine;

/// <summary>
/// Base for mode objects; CModeControl calls Init on entry, Close on exit, and Pause.
/// </summary>
public class CModeObject : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	public virtual void Init()
	{
	}
	
	public virtual void Close()
	{
	}
	
	public virtual void Pause(bool isPause)
	{
	}
}
