/*
 * Round-trips levels and a level map through CompactStorage backed by a temporary file, and checks
 * that each saved property comes back equal. A hand-built level (board plus pool) and a
 * generator-based level are saved together and reloaded. Then two map items are written to the
 * same path, read back, and the file is deleted.
 */
using System.Collections.Generic;
using System.IO;
using BubbleReaper;
using BubbleReaper.Editor;
using UnityEngine;
using Xunit;

namespace BubbleReaper.Tests
{
    public class StorageTests
    {
        [Fact]
        public void levelsAndMapSurviveASaveAndLoad()
        {
            // Row width 3 with nine fields gives three rows that mix colour bubbles, an iced
            // bubble, special items and a default field, so every kind of field passes through
            // storage.
            var board = new GameBoard<Field>(3, new List<Field> {
                new Field(0), new Field(1), new Field(Field.types.bubble, 2, Field.bubbleModifiers.ice),
                new Field(Field.specialItems.skull), new Field(Field.specialItems.centerStar), new Field(Field.specialItems.stone),
                new Field(), new Field(9), new Field(4),
            }) { firstLineOffset = true, colorCount = 5 };
            var pool = new BubblePool<Field>(new List<Field> { new Field(1), new Field(Field.specialItems.random) }) { maxStack = 2, penalty = 7 };
            var generator = new LevelGenerator(LevelGenerator.defaultTemplateName, 4, new BubblePool<Field>(new List<Field> { new Field(3) }))
                { chanceSkull = 5, chanceIce = 10, chanceStone = 15 };
            // GetTempFileName creates an empty file, and this one path serves both the level save
            // and the map save.
            string path = Path.GetTempFileName();
            var storage = new CompactStorage(path);
            storage.saveLevels(new List<LevelPromise> { new LevelPromise(new Level(board, pool)), new LevelPromise(generator) });
            List<LevelPromise> loaded = storage.loadLevels();

            Assert.Equal(2, loaded.Count);
            // Index 0 must still be the fixed level and index 1 the generator, so the loaded list
            // has to keep the saved order.
            Level level = loaded[0].level;
            Assert.False(loaded[0].isGenerated);
            Assert.True(level.gameBoard.firstLineOffset);
            Assert.Equal(3, level.gameBoard.levelRowWidth);
            Assert.Equal(5, level.gameBoard.colorCount);
            Assert.Equal(board.getFieldCount(), level.gameBoard.getFieldCount());
            for (int i = 0; i < board.getFieldCount(); i++) {
                // This relies on Field equality, so type, colour, modifier and special item must
                // all survive the save.
                Assert.Equal(board.getField(i), level.gameBoard.getField(i));
            }
            Assert.Equal(2, level.bubblePool.maxStack);
            Assert.Equal(7, level.bubblePool.penalty);
            Assert.Equal(new Field(1), level.bubblePool.getField(0));
            Assert.Equal(new Field(Field.specialItems.random), level.bubblePool.getField(1));
            LevelGenerator loadedGenerator = loaded[1].levelGenerator;
            Assert.True(loaded[1].isGenerated);
            Assert.Equal(LevelGenerator.defaultTemplateName, loadedGenerator.templateName);
            // Packing the four generator numbers into arrays checks them all in one assertion.
            Assert.Equal(new[] { 4, 5, 10, 15 }, new[] { loadedGenerator.colorCount, loadedGenerator.chanceSkull, loadedGenerator.chanceIce, loadedGenerator.chanceStone });
            Assert.Equal(new Field(3), loadedGenerator.bubblePool.getField(0));

            storage.saveLevelMap(new List<LevelMapItem> {
                new LevelMapItem(LevelMapItem.types.levelButton, new Vector2(270, 100), 0),
                new LevelMapItem(LevelMapItem.types.connectingDot, new Vector2(270, 114.5f)),
            });
            List<LevelMapItem> items = storage.loadLevelMapItems();
            // The file is removed once the items are in memory, so the remaining assertions do not
            // depend on it.
            File.Delete(path);

            Assert.Equal(2, items.Count);
            Assert.Equal(LevelMapItem.types.levelButton, items[0].type);
            // Only the level button is given a level index; the connecting dot is built without
            // one.
            Assert.Equal(0, items[0].levelIndex);
            Assert.Equal(270f, items[0].position.x);
            Assert.Equal(LevelMapItem.types.connectingDot, items[1].type);
            // 114.5 is exactly representable as a float, so exact equality is a fair check here.
            Assert.Equal(114.5f, items[1].position.y);
        }
    }
}
