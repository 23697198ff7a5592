/*
 * Dialog that, when tapped, plays a confirm sound, calls Pause(true) on the BattleManagerScript
 * found on "BattleManagerObj" in Start, and then destroys itself.
 */
using UnityEngine;

public class PauseDialogScript : MonoBehaviour {

	BattleManagerScript BattleMSc;
	// Use this for initialization
	void Start ()
	{
		BattleMSc = GameObject.Find("BattleManagerObj").GetComponent<BattleManagerScript>();
	}

	public void TapEvent()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK,false);
		BattleMSc.Pause(true);
		GameObject.Destroy(this.gameObject);
	}
}
