/*
 * A dialog with a title and text. Its button runs the stored callback with 0, if one was set, and
 * then destroys the dialog.
 */
using System;
using UnityEngine;
using TMPro;

public class PopupScript : MonoBehaviour {
	public TextMeshProUGUI SetumeiText;
	public TextMeshProUGUI TitleText;
	Action<int> ButtonCallBack;

	public void SetSetumei(string text, int font_size)
	{
		SetumeiText.text = text;
		SetumeiText.fontSize = font_size;
	}

	public void SetTitle(string text)
	{
		TitleText.text = text;
	}

	public void SetButtonCallBack(Action<int> call_back)
	{
		ButtonCallBack = call_back;
	}

	public void ButtonOn()
	{
		if(ButtonCallBack != null)
		{
			ButtonCallBack(0);
		}
		Destroy(gameObject);
	}
}
