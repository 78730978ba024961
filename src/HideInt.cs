/// <summary>
/// An int kept xor a random key, so the plain value never sits in memory.
/// </summary>
public class HideInt
{
	private int key;
	private int hidden;

	public HideInt(int value)
	{
		key = Rng.GetInt(int.MaxValue);
		n = value;
	}

	public int n {
		get { return hidden ^ key; }
		set { hidden = value ^ key; }
	}

	public static implicit operator HideInt(int value) { return new HideInt(value); }
	public static implicit operator int(HideInt value) { return value.n; }
}
