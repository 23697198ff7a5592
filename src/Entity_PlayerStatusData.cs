/*
 * ScriptableObject asset of per-level player rows, each holding a level label, next-level
 * experience and attack values.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

//設定済みboxデータ
public class Entity_PlayerStatusData : ScriptableObject {
	public List<Param> param = new List<Param>();  // ファイル内の ”param” と名前を揃えます
	
	[Serializable]
	public class Param{
		public string Level;
		public double NextExp;
		public double AtkNum;
		public int AtkKeisuu;
	}
}
