/// <summary>
/// Holds only a static GameController reference.
/// </summary>
public class LevelButton
{
	public static GameController gc;
}
