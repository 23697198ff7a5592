/*
 * Set by any 2D trigger entering and cleared by any trigger leaving; overlapping contacts are not
 * counted.
 */
using UnityEngine;

public class PlayerAtkHaniScript : MonoBehaviour {
	[HideInInspector]public bool AtkOnFlg;
	// Use this for initialization
	void Start ()
	{
		AtkOnFlg = false;
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		AtkOnFlg = true;
	}

	void OnTriggerExit2D(Collider2D other)
	{
		AtkOnFlg = false;
	}
}
