/*
 * Base for enemy scripts, holding the enemy's list of colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseTekiScript : MonoBehaviour {
	public List<Collider2D> MyColliders = new List<Collider2D>();
}
