/*
 * One shop button: a tap passes BuyKind to the shop, and SetPosition places it by row.
 */
using UnityEngine;

public class BuyScript : MonoBehaviour {
	public EN_BUY_KIND BuyKind;
	[SerializeField] ShopManagerScript ShopMSc;
	[SerializeField] float TopY = 300f;		// 一番上の行のy
	[SerializeField] float RowHeight = 120f;	// 一行の高さ

	public void SetPosition(int n)
	{
		Vector3 pos = transform.localPosition;
		// Row 2, for example, sits at y = 300 − 120 × 2 = 60.
		pos.y = TopY - RowHeight * n;
		transform.localPosition = pos;
	}

	public void BuyButtonOn()
	{
		ShopMSc.BuyButtonOn(BuyKind);
	}
}
