/// <summary>
/// Value struct bundling three ints, id, no and weak, all set through its constructor.
/// </summary>
struct ST_ATK_ID
{
	public int id;
	public int no;
	public int weak;

	public ST_ATK_ID(int id,int no,int weak)
	{
		this.id = id;
		this.no = no;
		this.weak = weak;
	}
}
