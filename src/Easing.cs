/// <summary>
/// Eases from b by c over d ticks, t being the tick.
/// </summary>
public static class Easing
{
	public static double BackEaseOut(double t, double b, double c, double d)
	{
		const double s = 1.70158;
		t = t / d - 1;
		return c * (t * t * ((s + 1) * t + s) + 1) + b;
	}

	public static double QuintEaseIn(double t, double b, double c, double d)
	{
		t /= d;
		return c * t * t * t * t * t + b;
	}
}
