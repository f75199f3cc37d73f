/*
 * Passes a fever value to the UISlider on the same object.
 */
using UnityEngine;

public class CFeverGauge : MonoBehaviour
{
	public void SetGaugeValue(float value)
	{
		GetComponent<UISlider>().value = value;
	}
}
