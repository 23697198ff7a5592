/*
 * Shows the current combo count and multiplier, fades it out over a countdown, and clears the
 * player's combo when the countdown runs out. ComboCtChange restarts the countdown and plays a
 * short scale pop on the hit text. A call that arrives during the pop is held back through
 * WaitChangeNumFlg and replayed with the newest count once the pop finishes. SetComboTime has to
 * run before the first combo, or the countdown starts at zero.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class ComboViewScript : MonoBehaviour {
	CanvasGroup MyCanvasGroup;
	public TextMeshProUGUI HitNumText;
	public TextMeshProUGUI BaiNumText;

	[HideInInspector]public bool ComboOKFlg;

	float ComboTime;
	float ComboTimeCt;

	int SetComboNum;

	//SequenceのSpeedBased機能(Append用)が効かないため
	bool WaitChangeNumFlg;
	bool HitAnimeFlg;

	public PlayerScript PlayerSc;

	// Use this for initialization
	void Start () {
		MyCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		ComboOKFlg = false;
		SetComboNum = 0;
		HitAnimeFlg = false;
		WaitChangeNumFlg = false;
		this.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		if(ComboOKFlg)
		{
			if(!HitAnimeFlg)
			{
				// The countdown is frozen while the pop plays.
				ComboTimeCt -= Time.deltaTime;
				if(ComboTimeCt <= 0)
				{
					MyCanvasGroup.alpha = 0.0f;
					this.gameObject.SetActive(false);
					ComboOKFlg = false;
					PlayerSc.ClearComboNum();
				}
				else
				{
					// Alpha follows the remaining fraction, floored at 0.2: with ComboTime 3 and
					// 0.3 s left, 0.1 is raised to 0.2, so the text stays readable until it
					// vanishes.
					float f_Val = ComboTimeCt / ComboTime;
					if(f_Val < 0.2f)
					{
						f_Val = 0.2f;
					}
					MyCanvasGroup.alpha = f_Val;
				}
			}
		}
	}

	public void SetComboTime(float passive)
	{
		// For example, passive 1.5 gives a 4.5 s combo window.
		ComboTime = 3.0f + passive;
	}

	public void ComboCtChange(int hct)
	{
		// Counts of 0 or 1 are ignored, so the view first appears at 2 hits.
		if(hct <= 1)
		{
			return;
		}
	// Stored even when the update is deferred, so the replay uses the latest count.
	SetComboNum = hct;
		if(HitAnimeFlg == false)
		{
			if(ComboOKFlg == false)
			{
				this.gameObject.SetActive(true);
			}
			ComboOKFlg = true;
			ComboTimeCt = ComboTime;
			MyCanvasGroup.alpha = 1.0f;

			HitNumText.gameObject.transform.localScale = Vector3.one;
			HitAnimeFlg = true;
			SetTextView(SetComboNum);
														
			// The pop scales to 1.4 over 0.1 s and back to 1.0 over 0.1 s, 0.2 s in all.
			Sequence mySequence = DOTween.Sequence();
			mySequence.Append(HitNumText.gameObject.transform.DOScale(1.4f, 0.1f));
			mySequence.Append(HitNumText.gameObject.transform.DOScale(1.0f, 0.1f));
			mySequence.OnComplete(() =>
				{
					HitAnimeFlg = false;
					if(WaitChangeNumFlg)
					{
						ComboCtChange(SetComboNum);
						WaitChangeNumFlg = false;
					}
				}
			);
		}
		else
		{
			WaitChangeNumFlg = true;
		}
	}

	public void SetTextView(int num)
	{
		HitNumText.text = num.ToString();
		float baisuu = PlayerSc.GetComboBai(num);
		// Below 1000 the multiplier shows two decimals (12.5 gives "x 12.50"); from 1000 up it is
		// truncated to an integer (1234.7 gives "x 1234").
		if(baisuu < 1000)
		{
			BaiNumText.text = "x " + string.Format("{0:0.00}", baisuu);
		}
		else
		{
			BaiNumText.text = "x " + string.Format("{0:000}", (int)baisuu);
		}
	}

	/// <summary>
	/// Unlike countdown expiry, this does not call PlayerSc.ClearComboNum.
	/// </summary>
	public void ClearComboView()
	{
		ComboOKFlg = false;
		SetComboNum = 0;
		HitAnimeFlg = false;
		WaitChangeNumFlg = false;
		this.gameObject.SetActive(false);
	}
}
