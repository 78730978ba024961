/// <summary>
/// Holds only a static GameController reference.
/// </summary>
public class Closet
{
	public static GameController gc;
}
