/*
 * Produces playable levels from one of two sources: a named entry in LevelTemplates or a custom
 * board. generate builds a fresh board from that source and gives it colorCount and a cloned
 * bubble pool. It then rerolls chosen fields through generateField, using the skull, ice and stone
 * percentages. hasCustomTemplate picks the source for both generate and clone.
 */
using BubbleReaper.LevelMap;
using UnityEngine;

namespace BubbleReaper.Editor
{

	/*
	 * Level generator based on template
	 */
	/// <summary>
	/// Builds levels either from a named built-in template or from a custom board; only one of
	/// the two is set at a time.
	/// </summary>
	public class LevelGenerator
	{
		private const int defaultColorCount = 3;
		public const string defaultTemplateName = "hexagon x2";
			
		public const int maxColorCount = 10;

		public int colorCount = defaultColorCount;
		public BubblePool<Field> bubblePool;
		public int chanceSkull;
		public int chanceIce;
		public int chanceStone;

		public string templateName { get; private set; }
		public GameBoard<Field> templateGameBoard { get; private set; }

		public LevelGenerator()
		{
			colorCount = defaultColorCount;
			templateName = defaultTemplateName;
			bubblePool = new BubblePool<Field>();
		}

		public LevelGenerator(string templateName, int colorCount, BubblePool<Field> bubblePool)
		{
			this.colorCount = colorCount;
			this.bubblePool = bubblePool;
			this.templateName = templateName;
		}


		public LevelGenerator(GameBoard<Field> templateGameBoard, int colorCount, BubblePool<Field> bubblePool)
		{
			this.colorCount = colorCount;
			this.bubblePool = bubblePool;
			this.templateGameBoard = templateGameBoard;
		}

		/// <summary>
		/// The clone gets its own bubblePool.clone() but the same templateGameBoard object. The
		/// chance fields are set after construction because no constructor takes them.
		/// </summary>
		public LevelGenerator clone()
		{
			LevelGenerator clone;

			if (hasCustomTemplate())
			{
				clone = new LevelGenerator(templateGameBoard, colorCount, bubblePool.clone());
			}
			else
			{
				clone = new LevelGenerator(templateName, colorCount, bubblePool.clone());
			}

			clone.chanceSkull = this.chanceSkull;
			clone.chanceIce = this.chanceIce;
			clone.chanceStone = this.chanceStone;

			return clone;
		}

		public Level generate()
		{
			GameBoard <Field> generatedGameBoard;

			if (hasCustomTemplate())
			{
				generatedGameBoard = templateGameBoard.clone();
			}
			else
			{
				generatedGameBoard = LevelTemplates.createGameBoardFromTemplate(
					LevelTemplates.levelTemplates[templateName]
				);
			}

			generatedGameBoard.colorCount = colorCount;

			var newLevel = new Level(generatedGameBoard, bubblePool.clone());

			//Randomize arena
			if (hasCustomTemplate())
			{
				// Custom boards keep their layout and reroll only fields marked randomEffect;
				// template boards reroll every regular field.
				randomizeEffects(generatedGameBoard);
			}
			else
			{
				randomizeColors(generatedGameBoard);
			}
			return newLevel;
		}

		private void randomizeColors(GameBoard<Field> gameBoard)
		{
			var fieldCount = gameBoard.getFieldCount();

			for (int i = 0; i < fieldCount; i++)
			{
				if (gameBoard.getField(i).isRegular())
				{
					gameBoard.setField(i, generateField());
				}
			}
		}

		private void randomizeEffects(GameBoard<Field> gameBoard)
		{
			var fieldCount = gameBoard.getFieldCount();

			for (int i = 0; i < fieldCount; i++)
			{
				if (gameBoard.getField(i).isSpecial(Field.specialItems.randomEffect))
				{
					gameBoard.setField(i, generateField());
				}
			}
		}

		private Field generateField()
		{
			// Random.Range with ints excludes the max, so random runs from 0 to 99 and the chances
			// act as cumulative percentages. Example: skull 10, ice 5 and stone 5 give a skull for
			// 0-9, an ice colour for 10-14, a stone for 15-19 and a plain colour for 20-99. If the
			// three sum to 100 or more, plain colours never appear.
			int random = Random.Range(0, 100);

			if (random < chanceSkull)
			{
				return new Field(Field.specialItems.skull);
			}

			if (random < chanceSkull + chanceIce)
			{
				Field field = generateColorField();
				field.bubbleModifier = Field.bubbleModifiers.ice;

				return field;
			}

			if (random < chanceSkull + chanceIce + chanceStone)
			{
				return new Field(Field.specialItems.stone);
			}

			return generateColorField();
		}

		private Field generateColorField()
		{
			// The colour index runs from 0 to colorCount - 1.
			return new Field(Random.Range(0, colorCount));
		}

		/// <summary>
		/// Setting one source clears the other, so hasCustomTemplate follows whichever overload was
		/// called last.
		/// </summary>
		public void setTemplate(string templateName)
		{
			this.templateName = templateName;
			this.templateGameBoard = null;
		}

		public void setTemplate(GameBoard<Field> templateGameBoard)
		{
			this.templateGameBoard = templateGameBoard;
			this.templateName = null;
		}

		public bool hasCustomTemplate()
		{
			return templateGameBoard != null;
		}
	}
}
