/*
 * Sets the Image's fill amount, which Unity clamps to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyImageFillScript : MonoBehaviour {
	public Image MyImage;
	public void SetMyFillImage(float tf)
	{
		MyImage.fillAmount = tf;
	}
}
