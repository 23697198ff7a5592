/*
 * A tab of the item view. A tap plays the confirm sound and switches the view to its TabKind;
 * SetTabData shows or hides its select mark.
 */
using UnityEngine;

public class TabScript : MonoBehaviour {
	[SerializeField] EN_ITEM_TAB TabKind;
	[SerializeField] ItemViewScript ItemViewSc;
	[SerializeField] GameObject SelectObj;	// 選択中の印

	public void SetTabData(bool flg)
	{
		SelectObj.SetActive(flg);
	}

	public void TabButtonOn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK,false);
		ItemViewSc.ChangeTab(TabKind);
	}
}
