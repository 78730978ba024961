/*
 * Joins any number of values with comma separators into one Unity log line.
 */
using UnityEngine;

public static class Print
{
	public static void Out(params object[] values)
	{
		string output = string.Empty;
		for(int i = 0; i < values.Length; i++)
		{
			if(i > 0) output += ", ";
			output += values[i];
		}
		Debug.Log(output);
	}
}
