using System.Collections.Generic;
using UnityEngine;
using System;

//設定済みboxデータ
public class Entity_ItemLvData : ScriptableObject {
	/// <summary>
	/// One row per cost pattern; ItemLvupUse[Lv - 1] is the cost of leaving level Lv.
	/// </summary>
	public List<Param> param = new List<Param>();  // ファイル内の ”param” と名前を揃えます
	
	[Serializable]
	public class Param{
		public double[] ItemLvupUse;
	}
}
