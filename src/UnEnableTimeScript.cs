/*
 * Each enable restarts the effect: particles, the PlayerSwordAtk state on both animators, an
 * opaque sprite and an optional blood fade. The object then deactivates after UnEnableTime seconds
 * of unscaled time; NextDisabele deactivates it one frame later instead.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UnEnableTimeScript : MonoBehaviour {

	public ParticleSystem ParticleSys;
	public Animator PlayAnimator1;
	public Animator PlayAnimator2;

	public SpriteRenderer SpRenderer;

	public bool BloodFlg;

	Tweener FadeTween;

	public float UnEnableTime = 1.0f;
	float DisableTimeCt;

	void OnEnable()
	{
		DisableTimeCt = UnEnableTime;

		if(ParticleSys != null)
		{
			ParticleSys.Play();
		}

		if(PlayAnimator1 != null)
		{
			PlayAnimator1.Play("PlayerSwordAtk");
		}

		if(PlayAnimator2 != null)
		{
			PlayAnimator2.Play("PlayerSwordAtk");
		}

		if(SpRenderer != null)
		{
			Color m_z = SpRenderer.color;
			m_z.a = 1.0f;
			SpRenderer.color = m_z;

			if(BloodFlg)
			{
				// Blood waits 1 s, then fades to transparent over 0.9 s, independent of timeScale.
				FadeTween = SpRenderer.DOFade(0,0.9f).SetDelay(1.0f).SetEase(Ease.Linear).SetUpdate(true);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// A counter of 0 means idle, so nothing repeats after deactivation.
		if(DisableTimeCt > 0)
		{
			DisableTimeCt -= Time.unscaledDeltaTime;
			if(DisableTimeCt <= 0)
			{
				DisableFunc();
			}
		}
	}

	void DisableFunc()
	{
		DisableTimeCt = 0;
		this.gameObject.SetActive(false);
		// Stops a running fade so it does not go on changing the sprite after deactivation.
		if(FadeTween != null && FadeTween.IsPlaying())
		{
		    FadeTween.Kill();
		}
	}

	public void NextDisabele()
	{
	    StartCoroutine (NextDisableCo());
	}

	IEnumerator NextDisableCo()
	{
	    yield return null;
	    DisableFunc();
	}
}
