/*
 * Checks the rules beneath the screens: Field's integer encoding and value equality, hex-grid
 * neighbours, directions and distances, board growth and wrapping, which groups drop, match
 * popping, star thresholds, the bubble pool and feeder, pop-up layers, account unlocks and the
 * wheel timer, the level generator and the editor's map requests. Most tests build these objects
 * directly. The pop-up, match, queue, account and editor tests start the game first, because they
 * need the running controller or a loaded level.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleReaper.Editor;
using BubbleReaper.Host;
using BubbleReaper.Mechanics;
using ModestPopupManager;
using UnityEngine;
using Xunit;
using Account = BubbleReaper.AccountValuables.AccountValuables;
using Direction = BubbleReaper.GridHelper.GridDirection;

namespace BubbleReaper.Tests
{
    /// <summary>
    /// The rules the jobs rest on, related cases together.
    /// </summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Pairs a flat list of numbers into points, so points(3, 3, 4, 4) gives (3,3) and (4,4).
        /// An odd trailing number is dropped by the integer division.
        /// </summary>
        static Point[] points(params int[] xy)
        {
            return Enumerable.Range(0, xy.Length / 2).Select(i => new Point(xy[2 * i], xy[2 * i + 1])).ToArray();
        }

        [Fact]
        public void fieldsKeepTheirValueThroughTheIntegerFormAndCompareByValue()
        {
            Field iced = new Field(Field.types.bubble, 3, Field.bubbleModifiers.ice);
            Field[] fields = { new Field(), new Field(7), iced, new Field(Field.specialItems.centerStar), new Field(Field.specialItems.randomEffect) };
            // The encoding: empty is -1 and a plain colour is its index (7). Colour 3 with ice
            // gives 103, and specials start at 1000 (the centre star is 1000, the random effect
            // 1005).
            Assert.Equal(new[] { -1, 7, 103, 1000, 1005 }, fields.Select(f => f.toInteger()));
            Assert.Equal(fields, fields.Select(f => new Field(f.toInteger())));
            // A negative integer other than -1 also decodes to the empty field.
            Assert.Equal(new Field(), new Field(-7));
            // Equality includes the modifier, but colorMatches ignores it. Two skulls never
            // colour-match, not even each other.
            Assert.NotEqual(new Field(3), iced);
            Assert.True(new Field(3).colorMatches(iced));
            Assert.False(new Field(Field.specialItems.skull).colorMatches(new Field(Field.specialItems.skull)));
            Assert.Equal(new Field(3), iced.removeModification());
            Assert.True(iced.isModified(Field.bubbleModifiers.ice));
            Assert.Contains(new Point(2, 5), new List<Point> { new Point(1, 5), new Point(2, 5) });
            // Gives 5 for (0,0) to (3,4), which is the straight-line distance √(3²+4²).
            Assert.Equal(5, new Point(0, 0).distance(new Point(3, 4)));
        }

        [Fact]
        public void hexNeighboursDirectionsAndDistancesFollowTheRowOffset()
        {
            HexGrid grid = HexGrid.getInstance();
            // Neighbours come clockwise from the upper right: for (3,4) on a row that is not
            // offset, (3,3), (4,4), (3,5), (2,5), (2,4), (2,3). On an offset row the upper and
            // lower neighbours shift one column right.
            Assert.Equal(points(3, 3, 4, 4, 3, 5, 2, 5, 2, 4, 2, 3), grid.getAllNeighbourPoints(false, new Point(3, 4)));
            Assert.Equal(points(4, 3, 4, 4, 4, 5, 3, 5, 2, 4, 3, 3), grid.getAllNeighbourPoints(true, new Point(3, 4)));
            // The angles 0, 60, 200 and 359.9 map to topRight, right, bottomLeft and topLeft.
            Assert.Equal(new[] { Direction.topRight, Direction.right, Direction.bottomLeft, Direction.topLeft },
                new[] { 0f, 60f, 200f, 359.9f }.Select(grid.getDirectionFromAngle));
            Assert.Equal(Direction.topRight, grid.getDirectionClockwise(Direction.topLeft));
            Assert.Equal(Direction.topLeft, grid.getDirectionAntiClockwise(Direction.topRight));
            Assert.Equal(Direction.bottomLeft, grid.getOppositeDirection(Direction.topRight));
            // top is not one of the six hex directions used here, so turning it clockwise yields
            // voidDirection.
            Assert.Equal(Direction.voidDirection, grid.getDirectionClockwise(Direction.top));

            // A board whose odd rows are offset (firstLineOffset false) and one whose even rows are.
            foreach (bool firstLineOffset in new[] { false, true })
            {
                GameBoard<Field> board = new GameBoard<Field>(9) { firstLineOffset = firstLineOffset };
                foreach (Point point in points(4, 4, 4, 3))
                {
                    // Neighbours take the row's own offset from isLineOffset, while the distance
                    // takes the board's firstLineOffset. Both must agree that every neighbour lies
                    // at distance 1, on both rows 4 and 3.
                    Assert.All(grid.getAllNeighbourPoints(board.isLineOffset(point), point), n => Assert.Equal(1, grid.getPointsDistance(firstLineOffset, point, n)));
                }
            }
            Assert.Equal(5, grid.getPointsDistance(false, new Point(0, 0), new Point(3, 4)));
            // From (0,0) to (1,1) the distance is 2 when row 0 is not offset and 1 when it is,
            // because an offset row's lower-right neighbour is (x+1, y+1).
            Assert.Equal(new[] { 2, 1 }, new[] { false, true }.Select(offset => grid.getPointsDistance(offset, new Point(0, 0), new Point(1, 1))));
        }

        [Fact]
        public void boardGrowsByWholeRowsAndWrapsKeepingItsCells()
        {
            GameBoard<Field> board = new GameBoard<Field>(3) { firstLineOffset = true, colorCount = 4 };
            board.setField(new Point(1, 2), new Field(5));
            board.setField(new Point(3, 0), new Field(6));
            // Writing into row 2 gives three whole rows of width 3, which makes 9 cells.
            Assert.Equal(9, board.getFieldCount());
            Assert.Equal(1, board.getBubbleCount(new List<Field> { new Field() }, true));
            // Reading far below the last row returns an empty field.
            Assert.True(board.getField(new Point(0, 40)).isEmpty());
            // On this offset first row, the neighbours of (0,0) are kept only where they fall on
            // the board: (1,0), (1,1) and (0,1).
            Assert.Equal(points(1, 0, 1, 1, 0, 1), board.getAllNeighbourPoints(points(0, 0)));
            // For a group, the neighbours leave out the group's own cells and repeat no point.
            Assert.Equal(points(1, 1, 0, 1, 2, 0, 2, 1), board.getAllNeighbourPoints(points(0, 0, 1, 0)));

            // Wrapping by 2 pads every side: width and rows both become 3 + 2×2 = 7, colorCount
            // and the offset flag carry over, and cell (1,2) moves to (3,4).
            GameBoard<Field> wrapped = board.wrapGameBoard(2);
            Assert.Equal(new[] { 7, 7, 4 }, new[] { wrapped.levelRowWidth, wrapped.getRowCount(), wrapped.colorCount });
            Assert.True(wrapped.firstLineOffset);
            Assert.Equal(new Field(5), wrapped.getField(new Point(3, 4)));
            Assert.Equal(new Point(3, 3), wrapped.getCenterPoint());
            // Converting to the adapter keeps all 7×7 = 49 cells.
            Assert.Equal(49, wrapped.convert<BubbleFieldAdapter>().getFieldCount());
        }

        [Fact]
        public void groupsNotConnectedToTheCentreCellDrop()
        {
            GameBoard<Field> board = boardOf(
                "1....",
                ".0...",
                "..*0.",
                ".....",
                "...11");
            // Only (1,1) and (3,2) are connected to the star at (2,2). The cells (0,0), (3,4) and
            // (4,4) are cut off, so they drop.
            Assert.Equal(points(0, 0, 3, 4, 4, 4), new Mechanics.BubbleDrop().getPointsToDrop(board).OrderBy(p => p.x).ToArray());

            // With the centre cell emptied, nothing anchors the bubbles, so all five drop.
            board.setField(new Point(2, 2), new Field());
            Assert.Equal(5, new Mechanics.BubbleDrop().getPointsToDrop(board).Count);
        }

        [Fact]
        public void aMatchPopsItsColourOnlyAndStripsTheIceBesideIt()
        {
            startOwnLevel("0", 0, ".......", ".......", "..TT...", ".a0*...", "..01...", ".......", ".......");
            shootAt(matchable);

            // Afterwards exactly one regular colour-0 cell is left, with its Ice child hidden. The
            // ice beside the match was stripped while that bubble stayed.
            Assert.Equal(new[] { 0, 1, 1000, 1002, 1002 }, board().Select(b => field(b).toInteger()).OrderBy(i => i));
            Assert.False(child(board().Single(b => field(b).index == 0 && field(b).isRegular()).gameObject, "Ice").activeSelf);
        }

        [Fact]
        public void starsRiseAtHalfAndAtAllClearedAndNeverFall()
        {
            GameBoard<Field> board = boardOf("00*00");
            // The thresholds are in percent of the bubbles cleared. This board has four bubbles,
            // so it starts at one star, clearing two (50%) gives two, and clearing all four gives
            // three.
            Stars stars = new Stars(board, 50, 100);
            Assert.Equal(1, stars.updateStarCount());
            board.setField(0, new Field());
            Assert.Equal(1, stars.updateStarCount());
            board.setField(1, new Field());
            Assert.Equal(2, stars.updateStarCount());
            Assert.Equal(0.5f, stars.getPercentageDone());
            // Putting a bubble back lowers the percentage but not the star count; the count never
            // falls.
            board.setField(0, new Field(0));
            Assert.Equal(2, stars.updateStarCount());
            foreach (int i in new[] { 0, 3, 4 })
            {
                board.setField(i, new Field());
            }
            Assert.Equal(3, stars.updateStarCount());
            board.setField(0, new Field(0));
            Assert.Equal(3, stars.updateStarCount());
        }

        [Fact]
        public void poolHandsOutStacksCountingDownAndOnlyColoursStillOnTheBoard()
        {
            BubblePool<Field> pool = new BubblePool<Field>(new List<Field> { new Field(4) }) { maxStack = 3 };
            pool.setField(1, new Field(5));
            pool.setField(5, new Field(6));
            pool.setField(0, new Field());
            // After these writes the pool holds a single field, colour 5.
            Assert.Equal(new Field(5), pool.getField(0));
            Assert.Equal(1, pool.getFieldCount());

            BubbleFeeder feeder = new BubbleFeeder(pool);
            // Stack sizes count down 3, 2, 1 and then restart at maxStack 3.
            Assert.Equal(new[] { 3, 2, 1, 3 }, Enumerable.Range(0, 4).Select(i => { feeder.useNextStack(); return feeder.getCurrentStackSize(); }));
            // After the one pooled field is handed out, getNext returns the random special.
            Assert.Equal(new[] { new Field(5), new Field(Field.specialItems.random) }, new[] { feeder.getNext(), feeder.getNext() });

            startOwnLevel("1R3", 0, ".......", ".......", ".......", "..0*2..", ".......", ".......", ".......");
            Assert.Equal(3, queue().Count);
            // The board holds colours 0 and 2 only, so each queued bubble is one of those two.
            Assert.All(queue(), f => Assert.Contains(f.index, new[] { 0, 2 }));
        }

        [Fact]
        public void popUpsOpenInNewOrTopLayersAndCloseFromALayerUp()
        {
            start();
            PopUpController popUps = OmniController.Instance.popUpController;
            ModestPopUpInterface tutorial = template<LaserTutorialPopUp>("LaserTutorialPopUp");

            ModestPopUpInterface first = popUps.openPopUp(tutorial);
            // Opening into the existing layer joins the top layer instead of adding one.
            ModestPopUpInterface inSameLayer = popUps.openPopUpIntoExistingLayer(tutorial);
            Assert.Same(first.getLayer(), inSameLayer.getLayer());
            Assert.Equal(1, popUps.getOpenedLayerCount());
            popUps.closePopUp(inSameLayer);
            run("frames 1");
            // After a frame, the layer keeps its underlay and the one remaining pop-up.
            Assert.Equal(new[] { "Underlay", "LaserTutorialPopUp(Clone)" }, first.getLayer().transform.Cast<Transform>().Select(t => t.name));
            popUps.closePopUp(first);
            Assert.Equal(0, popUps.getOpenedLayerCount());

            ModestPopUpInterface lowest = popUps.openPopUp(tutorial);
            popUps.openPopUp(tutorial);
            popUps.openPopUp(tutorial);
            // closeCurrentPopUpLayer closes only the top of the three layers. Closing the lowest
            // layer then also closes the one above it, which leaves zero.
            popUps.closeCurrentPopUpLayer();
            Assert.Equal(2, popUps.getOpenedLayerCount());
            popUps.closePopUpLayer(lowest.getLayer());
            Assert.Equal(0, popUps.getOpenedLayerCount());

            // Two pop-ups of one layer closed in the same frame close the layer too.
            ModestPopUpInterface alone = popUps.openPopUpIntoExistingLayer(tutorial);
            ModestPopUpInterface beside = popUps.openPopUpIntoExistingLayer(tutorial);
            popUps.closePopUp(beside);
            popUps.closePopUp(alone);
            run("frames 1");
            Assert.Equal(0, popUps.getOpenedLayerCount());
            Assert.False(shows("layer1"));
        }

        [Fact]
        public void accountUnlocksByStarsSpendsWhatItHoldsAndTimesTheWheel()
        {
            start();
            Account account = Account.getInstance();
            PlayerPreferencesWrapper prefs = PlayerPreferencesWrapper.getInstance();
            // Stars on level 12 do not unlock anything, because level 0 still has none.
            prefs.setLevelStarCount(12, 2);
            Assert.Equal(0, prefs.getHighestUnlockedLevel());
            Assert.False(account.tryUseLaser());
            account.addSuperspins(1);
            Assert.True(account.tryUseSuperspin());
            Assert.False(account.canUseSuperspin());

            for (int i = 0; i < 10; i++)
            {
                prefs.setLevelStarCount(i, 3);
            }
            // The unlocks are recomputed only here. Levels 0–9 at 3 stars give 30, plus 2 from
            // level 12 makes 32, which is one short of the laser at 33.
            account.processNewStarCount(false);
            Assert.Equal(32, prefs.getStarTotalCount());
            Assert.Equal(10, prefs.getHighestUnlockedLevel());
            Assert.False(account.isBoosterLaserUnlocked());
            prefs.setLevelStarCount(10, 1);
            account.processNewStarCount(false);
            Assert.True(account.isBoosterLaserUnlocked());
            Assert.False(account.isBoosterSuperspinUnlocked());

            account.addLasers(1);
            Assert.True(account.tryUseLaser());
            Assert.True(account.isBoosterLaserUsedAtLeastOnce());
            // Levels 0–16 at 3 stars give 51, which passes the superspin's 50.
            for (int i = 10; i < 17; i++)
            {
                prefs.setLevelStarCount(i, 3);
            }
            account.processNewStarCount(false);
            Assert.True(account.isBoosterSuperspinUnlocked());
            Assert.True(account.isBoosterSuperspinFirstTimeEverAvailable());
            account.addFirstSuperspinFree();
            // The free first superspin is granted once; the second call adds nothing.
            account.addFirstSuperspinFree();
            Assert.Equal(1, account.getSuperspin());
            Assert.False(account.isBoosterSuperspinFirstTimeEverAvailable());

            Assert.Equal(0, account.getHoursToNextWheelUse());
            account.useWheel();
            Assert.Equal(24, account.getHoursToNextWheelUse());
        }

        [Fact]
        public void generatorRollsItsChancesOnTheTemplatesCells()
        {
            BubblePool<Field> pool = new BubblePool<Field>(new List<Field> { new Field(1) });
            LevelGenerator generator = new LevelGenerator(LevelGenerator.defaultTemplateName, 3, pool);
            // The default template with 3 colours makes 18 regular cells, each in colours 0–2,
            // around the centre star. The level gets its own pool, and each generate call builds a
            // new board.
            Level level = generator.generate();
            Assert.Equal(new Field(Field.specialItems.centerStar), level.gameBoard.getField(level.gameBoard.getCenterPoint()));
            Assert.Equal(18, Enumerable.Range(0, level.gameBoard.getFieldCount()).Count(i => level.gameBoard.getField(i).toInteger() is >= 0 and < 3));
            Assert.NotSame(pool, level.bubblePool);
            Assert.NotSame(level.gameBoard, generator.generate().gameBoard);

            // Each chance is set back to 0 before the next is raised, so only one kind competes
            // for the 18 cells at a time.
            generator.chanceSkull = 100;
            Assert.Equal(18, countOf(generator, f => f.isSpecial(Field.specialItems.skull)));
            generator.chanceSkull = 0;
            generator.chanceIce = 100;
            Assert.Equal(18, countOf(generator, f => f.isModified(Field.bubbleModifiers.ice) && f.index < 3));
            generator.chanceIce = 0;
            generator.chanceStone = 100;
            Assert.Equal(18, countOf(generator, f => f.isSpecial(Field.specialItems.stone)));

            generator.setTemplate(boardOf("E4", "*E"));
            // Each Select step generates a new level. In all four, the fixed 4 and the centre star
            // (1000) pass through and both E cells come out as 1002.
            Assert.Equal(new[] { 1002, 4, 1000, 1002 }, Enumerable.Range(0, 4).Select(i => generator.generate().gameBoard.getField(i).toInteger()));
        }

        static int countOf(LevelGenerator generator, System.Func<Field, bool> kind)
        {
            // Generates a new board on each call, so the counts in the test are taken from
            // separate levels.
            GameBoard<Field> board = generator.generate().gameBoard;
            return Enumerable.Range(0, board.getFieldCount()).Count(i => kind(board.getField(i)));
        }

        [Fact]
        public void editorMapRequestsCutFillAndResetTheMap()
        {
            start();
            // The number of levels is read from the editor's saved file, and the filled map is
            // expected to hold three items per level.
            int levels = new CompactStorage(LevelEditorSettings.saveFilePath).loadLevels().Count;
            EditorAdapter.requestLevelMapResetPartial(3);
            run("frames 1");
            List<LevelMapItem> items = OmniController.Instance.levelMapItems;
            // A partial reset asked for 3 gives 6 items.
            Assert.Equal(6, items.Count);

            EditorAdapter.requestLevelMapResetFill();
            run("frames 1");
            items = OmniController.Instance.levelMapItems;
            Assert.Equal(3 * levels, items.Count);
            // Item 6 belongs to level index 2 at (270, 352). Item 7 sits 42 higher, the same step
            // the full reset uses.
            Assert.Equal(new[] { 2f, 270f, 352f, 394f }, new[] { items[6].levelIndex, items[6].position.x, items[6].position.y, items[7].position.y });

            EditorAdapter.requestLevelMapReset();
            run("frames 30");
            items = OmniController.Instance.levelMapItems;
            // A full reset lays every item out on y = 100 + 42 × i, so item 0 is at 100 and item 1
            // at 142.
            Assert.Equal(Enumerable.Range(0, 3 * levels).Select(i => 100f + 42 * i), items.Select(item => item.position.y));
            Assert.Equal(levels, Game.active().Count(o => o.name == "LevelButton(Clone)"));
        }
    }
}
