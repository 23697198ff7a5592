/*
 * Moves a projectile each frame by Speed_vec times Speed and destroys it once it leaves x -5..5 or
 * y -7..7; BlockFlg objects skip both. Its collider is off for StartColliderTime, then on for
 * OnColliderTime, then off. On its first contact with PlayerAtariTag it removes 1 HP from the
 * owner's player unless MutekiFlg is set, and it stops hitting after that. SetTamaData sets the
 * owner, direction and speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TekiTamaScript : MonoBehaviour {
	//Colliderを動かした時に、即Hit判定となるのをなくすため
	[SerializeField]float StartColliderTime;
	Collider2D MyCollider;

	[SerializeField]float OnColliderTime = 99.0f;

	//弾幕４で使う
	public float WaitTime;
	float Speed = 2;
	Vector3 Speed_vec;
	EN_TAMADOUSA TamaDousa;

	public bool BlockFlg;

	bool HitFlg;
	TekiScript TekiSc;

	void Awake()
	{
		HitFlg = false;
	}
	IEnumerator ColliderFunc()
	{
		// With StartColliderTime at 0 or below, the collider keeps its current state until
		// OnColliderTime ends; the default of 99 keeps it effectively on.
		if(StartColliderTime > 0)
		{
			MyCollider.enabled = false;
			yield return new WaitForSeconds(StartColliderTime);
			MyCollider.enabled = true;
		}

		yield return new WaitForSeconds(OnColliderTime);
		MyCollider.enabled = false;
	}

	// Use this for initialization
	void Start () {	
		MyCollider = this.gameObject.GetComponent<Collider2D>();
		StartCoroutine(ColliderFunc());
	}

	public void SetBlockData(GameObject teki_obj)
	{
		if(teki_obj != null)
		{
			TekiSc = teki_obj.GetComponent<TekiScript>();
		}
		else
		{
			TekiSc = null;
		}
	}

	public void SetTamaData(GameObject teki_obj,Vector3 sp_vec,float sp)
	{
		if(teki_obj != null)
		{

			TekiSc = teki_obj.GetComponent<TekiScript>();
		}
		else
		{
			TekiSc = null;
		}
		// Z is zeroed so the projectile stays on its plane.
		sp_vec.z = 0;
		Speed_vec = sp_vec;
		Speed = sp;

		// While WaitTime is positive, Update moves at 30% speed: direction (1,0,0) at Speed 2
		// gives 0.6 units/s until WaitTimeCoro zeroes WaitTime, then 2.
		if(WaitTime > 0)
		{
			StartCoroutine(WaitTimeCoro());
		}
	}

	IEnumerator WaitTimeCoro()
	{
		yield return new WaitForSeconds(WaitTime);
		WaitTime = 0;
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if(HitFlg)
		{
			return;
		}

		if(other.gameObject.CompareTag("PlayerAtariTag"))
		{
			// With no owner TekiScript or player, the contact is ignored and the projectile stays
			// able to hit.
			PlayerScript PlayerSc = TekiSc != null ? TekiSc.PlayerSc : null;
			if(PlayerSc == null)
			{
				return;
			}

			if(!PlayerSc.MutekiFlg)
			{
				PlayerSc.HpChange(-1);
			}
			// Disabled even during MutekiFlg, so an invincible hit still uses up the projectile's
			// one hit.
			MyCollider.enabled = false;
			HitFlg = true;
		}
	}

	// Update is called once per frame
	void Update () {
		
		if(BlockFlg)
		{
			return;
		}

        if (gameObject.transform.position.y < -7)
        {
            Destroy(this.gameObject);
            return;
        }

        if (7 < gameObject.transform.position.y)
        {
            Destroy(this.gameObject);
            return;
        }

        if (gameObject.transform.position.x < -5)
        {
            Destroy(this.gameObject);
            return;
        }

        if (5 < gameObject.transform.position.x)
        {
            Destroy(this.gameObject);
            return;
        }

		if(WaitTime <= 0)
		{
			transform.position += (Speed_vec * Speed * Time.deltaTime);
		}
		else
		{
			transform.position += (Speed_vec * Speed * Time.deltaTime * 0.3f);
		}
	}
}
