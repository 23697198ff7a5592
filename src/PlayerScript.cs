using UnityEngine;

public class PlayerScript : MonoBehaviour {
	public bool isJimen;
	public bool MutekiFlg;
	public int Hp;
	public int ComboNum;
	public float JumpPower = 15.0f;

	Rigidbody2D MyRig2D;
	float GravityScale;

	bool MoveFlg;
	Vector2 StartPos;
	Vector2 NowPos;

	void Awake()
	{
		MyRig2D = GetComponent<Rigidbody2D>();
		GravityScale = MyRig2D.gravityScale;
	}

	public void HpChange(int n)
	{
		Hp += n;
	}

	public void ClearComboNum()
	{
		ComboNum = 0;
	}

	//コンボ倍率: 1ヒット目が1倍、以降1ヒットごとに+0.1
	public float GetComboBai(int count)
	{
		return (float)(1 + 0.1 * (count - 1));
	}

	public void TouchStartFunc(bool flg)
	{
		MoveFlg = false;
	}

	public void TouchMoveFunc(bool flg1, bool flg2, float x, float y)
	{
		// The first point after the touch is where the drag starts.
		NowPos = new Vector2(x, y);
		if(!MoveFlg)
		{
			StartPos = NowPos;
			MoveFlg = true;
		}
	}

	public void TouchEndFunc(bool flg1, bool flg2)
	{
		// Sling: the jump goes away from the drag. No drag (or no move) jumps straight up.
		Vector2 vec = (StartPos - NowPos).normalized;
		if(!MoveFlg || vec.magnitude == 0)
		{
			vec = new Vector2(0, 1);
		}
		MoveFlg = false;
		isJimen = false;
		MyRig2D.gravityScale = GravityScale;
		MyRig2D.velocity = vec * JumpPower;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// 落下中に床に触れたら着地
		if(other.gameObject.CompareTag("YukaTag") && MyRig2D.velocity.y <= 0)
		{
			isJimen = true;
			MyRig2D.velocity = Vector2.zero;
			MyRig2D.gravityScale = 0;
		}
	}
}
