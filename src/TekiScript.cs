/// <summary>
/// An enemy that keeps a reference to the player's script.
/// </summary>
public class TekiScript : BaseTekiScript {
	public PlayerScript PlayerSc;
}
