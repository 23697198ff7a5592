/*
 * Sets the slider value, which Slider clamps to its min and max.
 */
using UnityEngine;
using UnityEngine.UI;

public class TekiHpSliderScript : MonoBehaviour {

	public Slider HpSlider;

	public void SetHpSlider(float tf)
	{
		HpSlider.value = tf;	
	}
}
