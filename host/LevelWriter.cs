using System.Collections.Generic;
using System.IO;
using System.Linq;
using BubbleReaper.Editor;

namespace BubbleReaper.Host
{
    /// <summary>
    /// Writes the shipped level data once, with the game's own CompactStorage: 17 levels and the
    /// map that the editor's reset request lays out for them. Boards are rows of cells from the
    /// top; the row through the centre star is not shifted, so the star sits on the board's pivot,
    /// and every other row from it is half a cell to the right. Cells: '.' empty, '0'-'9' a
    /// colour, 'a'-'j' an iced colour, '*' the centre star, 'S' skull, 'T' stone, 'R' random,
    /// 'I' random iced, 'E' random effect.
    /// </summary>
    public static class LevelWriter
    {
        public static void Write(string srcFolder)
        {
            srcFolder = Path.GetFullPath(srcFolder);
            Game.Start(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), Game.DefaultSeed);
            // LevelEditorSettings' paths are relative to the project folder of the scripts.
            Directory.SetCurrentDirectory(srcFolder);
            Directory.CreateDirectory(Path.GetDirectoryName(LevelEditorSettings.saveFilePath));
            new CompactStorage(LevelEditorSettings.saveFilePath).saveLevels(levels());
            CompactStorage mapStorage = new CompactStorage(LevelEditorSettings.saveLevelMapFilePath);
            mapStorage.saveLevelMap(new List<LevelMapItem>());
            // The first frame loads both files; the reset request then lays a button and two dots
            // per level, and the map is saved as the game holds it.
            EditorAdapter.requestLevelMapReset();
            Game.Execute("frames 1");
            mapStorage.saveLevelMap(OmniController.Instance.levelMapItems);
        }

        static List<LevelPromise> levels()
        {
            string[] hexagon3Core = { ".3330..", ".33011.", "3S2c11.", "T22*T13", "2d0112.", ".00322.", ".1133.." };
            return new List<LevelPromise>
            {
                // The first-level tutorial: a pointer shows where to shoot; every shot pops a ring.
                fixedLevel(2, 3, 0, "000", ".000.", "0110.", "01*10", "0110.", ".000."),
                // The second-level tutorial: three colours and a speech bubble.
                fixedLevel(3, 3, 2, "012", ".020.", "1201.", "01*20", "2012.", ".102."),
                // Skulls on the outer ring, stones and iced bubbles inside.
                fixedLevel(3, 2, 4, "20", ".0S11..", ".00T11.", "2a01b1.", "222*111", "2c2T2S.", ".S2200.", ".0ab0.."),
                fixedLevel(3, 4, 6, "0120", ".RRRR..", ".R0RRI.", "RR1RIR.", "RRI*IRR", "R1RR0R.", ".RIRRR.", ".RRRR.."),
                // A long arm of colour 2 above the board reaches into the danger zone, so its danger
                // signal blinks; popping the colour-3 bubbles holding it drops the arm.
                fixedLevel(4, 5, 10, "30123", Enumerable.Repeat("...2...", 10).Concat(hexagon3Core).Concat(Enumerable.Repeat(".......", 10)).ToArray()),
                generated("hexagon x2", 3, 0, 0, 0, 3, 3),
                generated("hexagon x2", 3, 0, 10, 0, 2, 4),
                generated("hexagon x2", 4, 5, 10, 0, 3, 5),
                generated("hexagon x2", 4, 5, 10, 5, 4, 6),
                generated("hexagon x3", 4, 0, 15, 5, 3, 6),
                generated("hexagon x3", 5, 5, 15, 5, 4, 8),
                generated("hexagon x3", 5, 5, 20, 10, 5, 8),
                generated("hexagon x3", 5, 8, 20, 10, 3, 10),
                generated("hexagon x4", 5, 5, 15, 5, 5, 10),
                generated("hexagon x4", 6, 5, 20, 10, 6, 10),
                generated("hexagon x4", 6, 8, 25, 10, 4, 12),
                new LevelPromise(new LevelGenerator(board(4, ".EEEE..", ".E0011.", "E2E01E.", "E22*33E", "E3E01E.", ".E2211.", ".EEEE.."), 4, pool(4, 8, ""))
                {
                    chanceSkull = 10, chanceIce = 20, chanceStone = 10
                })
            };
        }

        static LevelPromise fixedLevel(int colours, int maxStack, int penalty, string shots, params string[] rows)
        {
            return new LevelPromise(new Level(board(colours, rows), pool(maxStack, penalty, shots)));
        }

        static LevelPromise generated(string template, int colours, int skull, int ice, int stone, int maxStack, int penalty)
        {
            return new LevelPromise(new LevelGenerator(template, colours, pool(maxStack, penalty, ""))
            {
                chanceSkull = skull, chanceIce = ice, chanceStone = stone
            });
        }

        static GameBoard<Field> board(int colours, params string[] rows)
        {
            GameBoard<Field> board = new GameBoard<Field>(rows[0].Length) { colorCount = colours, firstLineOffset = rows.Length / 2 % 2 == 1 };
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    board.setField(new Point(x, y), field(rows[y][x]));
                }
            }
            return board;
        }

        static BubblePool<Field> pool(int maxStack, int penalty, string shots)
        {
            return new BubblePool<Field>(shots.Select(field).ToList()) { maxStack = maxStack, penalty = penalty };
        }

        /// <summary>
        /// One cell of a board row, as the summary above lists them.
        /// </summary>
        public static Field field(char cell)
        {
            if (char.IsDigit(cell))
            {
                return new Field(cell - '0');
            }
            if (cell >= 'a' && cell <= 'j')
            {
                return new Field(Field.types.bubble, cell - 'a', Field.bubbleModifiers.ice);
            }
            int special = "*STRIE".IndexOf(cell);
            return special < 0 ? new Field() : new Field((Field.specialItems)special);
        }
    }
}
