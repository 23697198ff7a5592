/*
 * SetMove drives the Rigidbody2D at MoveVec times MoveSpeed; while MoveFlg is set, the first
 * trigger contact with a YukaTag or KabeTag collider stops it.
 */
using UnityEngine;
using DG.Tweening;

public class TekiBlockScript : MonoBehaviour {
	public TekiTamaScript TekiTamaSc;
	public float MoveSpeed;
	[HideInInspector]public Vector2 MoveVec;

	public bool MoveFlg;

	public Rigidbody2D MyRig2D;


	public void SetMove()
	{
		MyRig2D.velocity = MoveVec * MoveSpeed;
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(MoveFlg)
		{
			if(other.gameObject.CompareTag("YukaTag")
				|| other.gameObject.CompareTag("KabeTag"))
			{
				// Cleared so that later floor or wall contacts are ignored.
				MoveFlg = false;
				MyRig2D.velocity = Vector2.zero;

			}
		}
	}
}
