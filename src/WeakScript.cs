/*
 * On each enable, kills running transform tweens and pops in from zero scale: up to 1.5 over 0.1
 * s, back to 1 over 0.05 s, then after 0.4 s down to zero over 0.1 s. The object stays active at
 * zero scale.
 */
using DG.Tweening;
using UnityEngine;

public class WeakScript : MonoBehaviour {

	void OnEnable()
    {
        this.gameObject.transform.DOKill();
        this.gameObject.transform.localScale = Vector3.zero;
		
		this.gameObject.transform.DOScale(Vector3.one * 1.5f,0.10f).SetEase(Ease.Linear).OnComplete(
            () => {
				this.gameObject.transform.DOScale(Vector3.one,0.05f).SetEase(Ease.Linear).OnComplete(
           			() => {
						this.gameObject.transform.DOScale(Vector3.zero,0.10f).SetEase(Ease.Linear).SetDelay(0.4f).OnComplete(
            				() => {
							}
            			);
					}
            		);
			}
		);
	}
}
