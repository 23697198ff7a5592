/*
 * ScriptableObject asset of per-stage rows, each pairing a stage label with an array of item kinds
 * and a float array.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

//設定済みboxデータ
public class Entity_StageTakaraData : ScriptableObject {
	public List<Param> param = new List<Param>();  // ファイル内の ”param” と名前を揃えます
	
	[Serializable]
	public class Param{
		public string StageNo;
		public EN_ITEM_KIND[] DropItems;
		public float[] DropKaku;
	}
}
