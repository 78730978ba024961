using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One screen-wide room of the endless mode, as rows of the level format.
/// </summary>
public class Room
{
	public static GameController gc;
	public static Map map;

	public const int WIDTH = 10;
	public const int HEIGHT = 9;
	public const int MAX_MONSTERS = 4;
	private static List<char> MONSTERS = new List<char> { 'p', 's', 'k' };

	public string[] rows;
	private char[][] grid = new char[HEIGHT][];

	public Room(int index)
	{
		for (int r = 0; r < HEIGHT; r++) {
			grid[r] = new char[WIDTH];
			for (int x = 0; x < WIDTH; x++) {
				bool border = r == 0 || r == HEIGHT - 1 || x == 0 || x == WIDTH - 1;
				grid[r][x] = border ? '#' : '.';
			}
		}
		grid[0][1 + Rng.GetInt(WIDTH - 2)] = 'E';
		if (index == 0) { grid[HEIGHT - 2][WIDTH / 2] = '@'; }
		// Pillars stay off the rows next to the walls, so the way in and out is never shut.
		for (int n = 0; n < 3; n++) { Place('#', 2, HEIGHT - 3); }
		for (int n = 0; n < 4; n++) { Place(',', 1, HEIGHT - 2); }
		Place('$', 1, HEIGHT - 3);
		int monsters = Mathf.Min(1 + index / 2, MAX_MONSTERS);
		for (int n = 0; n < monsters; n++) { Place(Rng.Pick(MONSTERS), 1, HEIGHT - 5); }
		rows = new string[HEIGHT];
		for (int r = 0; r < HEIGHT; r++) { rows[r] = new string(grid[r]); }
	}

	/// <summary>
	/// Puts c on a random plain floor square between the rows given.
	/// </summary>
	private void Place(char c, int firstRow, int lastRow)
	{
		while (true) {
			int r = firstRow + Rng.GetInt(lastRow - firstRow + 1);
			int x = 1 + Rng.GetInt(WIDTH - 2);
			if (grid[r][x] == '.') {
				grid[r][x] = c;
				return;
			}
		}
	}
}
