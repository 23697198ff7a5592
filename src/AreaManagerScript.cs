/*
 * Dims the battle background halfway or restores it by fading a sprite's alpha.
 */
using UnityEngine;
using DG.Tweening;

public class AreaManagerScript : MonoBehaviour {
	public SpriteRenderer BackBlackSprite;

	//背景を暗くする(true)、明るく戻す(false)。ポーズ中も動くように unscaled time
	public void BackSpriteBlackFade(bool flg)
	{
		BackBlackSprite.DOFade(flg ? 0.5f : 0.0f, 0.3f).SetUpdate(true);
	}
}
