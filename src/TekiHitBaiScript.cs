/*
 * On Start, adds every Collider2D on this object to MyBaseTekiScript.MyColliders; HitType and
 * HitBai, default 1, are set per hit zone.
 */
using UnityEngine;

public class TekiHitBaiScript : MonoBehaviour {
	public BaseTekiScript MyBaseTekiScript;
	public EN_HIT_TYPE HitType;
	public float HitBai = 1.0f;
	// Use this for initialization
	void Start ()
	{
		Collider2D[] co_objs = GetComponents<Collider2D>();

		for(int i_num = 0;i_num < co_objs.Length;i_num++)
		{
			MyBaseTekiScript.MyColliders.Add(co_objs[i_num]);
		}
	}
}
