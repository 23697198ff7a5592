using System.Collections.Generic;
using UnityEngine;
using System;

//設定済みboxデータ
public class Entity_ItemData : ScriptableObject {
	/// <summary>
	/// One row per item, indexed by EN_ITEM_KIND.
	/// </summary>
	public List<Param> param = new List<Param>();  // ファイル内の ”param” と名前を揃えます
	
	[Serializable]
	public class Param{
		public double Osusume;
		public int MaxLv;
		public int BuyNum;
		public double UseItemNumPattern;
		public int RareNum;
	}
}
