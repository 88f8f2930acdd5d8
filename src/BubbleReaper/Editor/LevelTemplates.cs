using System.Collections.Generic;

namespace BubbleReaper.Editor
{
	/// <summary>
	/// Named board shapes for generated levels. A template is its rows from the top, one character
	/// per cell: '.' empty, 'o' a bubble the generator colours, '*' the centre star. Odd rows sit
	/// half a bubble to the right (firstLineOffset false), and the star sits at the board's centre
	/// point (width / 2, rows / 2) on an unshifted row. "hexagon xN" is N rings of bubbles around the
	/// star.
	/// </summary>
	public static class LevelTemplates
	{
		public static Dictionary<string, string[]> levelTemplates = new Dictionary<string, string[]>
		{
			{
				"hexagon x2", new string[]
				{
					".ooo.",
					"oooo.",
					"oo*oo",
					"oooo.",
					".ooo."
				}
			},
			{
				"hexagon x3", new string[]
				{
					".......",
					".oooo..",
					".ooooo.",
					"oooooo.",
					"ooo*ooo",
					"oooooo.",
					".ooooo.",
					".oooo..",
					"......."
				}
			},
			{
				"hexagon x4", new string[]
				{
					"..ooooo..",
					".oooooo..",
					".ooooooo.",
					"oooooooo.",
					"oooo*oooo",
					"oooooooo.",
					".ooooooo.",
					".oooooo..",
					"..ooooo.."
				}
			}
		};

		/// <summary>
		/// A new board each call; its bubbles all have colour 0 until the generator colours them.
		/// </summary>
		public static GameBoard<Field> createGameBoardFromTemplate(string[] template)
		{
			GameBoard<Field> gameBoard = new GameBoard<Field>(template[0].Length);

			for (int y = 0; y < template.Length; y++)
			{
				for (int x = 0; x < template[y].Length; x++)
				{
					gameBoard.setField(new Point(x, y), createField(template[y][x]));
				}
			}
			return gameBoard;
		}

		private static Field createField(char cell)
		{
			if (cell == 'o')
			{
				return new Field(0);
			}
			if (cell == '*')
			{
				return new Field(Field.specialItems.centerStar);
			}
			return new Field();
		}
	}
}
