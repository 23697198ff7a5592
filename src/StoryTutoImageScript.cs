/*
 * Shows one tutorial entry: index no selects a sprite name from GTextDataScript.TutoSpriteName,
 * loaded from the atlas, and the matching text from TutoSetumeiString.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using TMPro;

public class StoryTutoImageScript : MonoBehaviour {

	[SerializeField]TextMeshProUGUI SetumeiLabel;
	[SerializeField]SpriteAtlas TutoSpAtlas;
	[SerializeField]Image ImageView;

	public void SetTutoImage(int no)
	{
		ImageView.sprite = TutoSpAtlas.GetSprite(SingletonMonoBehaviour<GTextDataScript>.Instance.TutoSpriteName[no]);
		SetumeiLabel.text = SingletonMonoBehaviour<GTextDataScript>.Instance.TutoSetumeiString[no];
	}
}
