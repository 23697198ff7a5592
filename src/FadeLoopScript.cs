/*
 * Fades the text to transparent and back over 1 s each way, endlessly, on unscaled time so it
 * keeps running when timeScale is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeLoopScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<TMPro.TextMeshProUGUI>().DOFade(0,1.0f).SetUpdate(true).SetLoops(-1,LoopType.Yoyo).Play();
	}
}
