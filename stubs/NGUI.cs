// Stand-in for NGUI, the UI kit the screens use: its widgets keep their values, and the tweens run
// over their duration in Update.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
	public Color color;
}

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UI2DSprite : MonoBehaviour
{
	public Sprite sprite2D;
}

public static class UICamera
{
	public static GameObject hoveredObject;
}

// Plays forward to its end or back to its start over NGUI's default duration of 1 s, then stops.
public class UITweener : MonoBehaviour
{
	public float factor;
	int direction;

	public void PlayForward()
	{
		direction = 1;
		enabled = true;
	}

	public void PlayReverse()
	{
		direction = -1;
		enabled = true;
	}

	void Update()
	{
		factor = Math.Clamp(factor + direction * Time.smoothDeltaTime, 0.0f, 1.0f);
		if(factor == (direction + 1) / 2) {
			enabled = false;
		}
	}
}

public class TweenAlpha : UITweener { }

public class TweenPosition : UITweener { }
