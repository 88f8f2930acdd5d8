/*
 * Stores a hexagonal board as one row-major list of fields, levelRowWidth fields per row, and maps
 * between list indexes and x/y points. Rows alternate between offset and not offset;
 * firstLineOffset sets which parity is offset, and neighbour lookups pass that per-row flag to the
 * grid helper obtained from HexGrid. Writing past the end grows the list in whole rows of default
 * fields, while reading past it returns a new default field that is not stored. clone and
 * wrapGameBoard build new boards and carry firstLineOffset and colorCount across.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace BubbleReaper
{
public class GameBoard<AbstractField> where AbstractField : FieldInterface<AbstractField>, new()
{
    public int levelRowWidth { get; private set; }
    /// <summary>
    /// Row-major: the field at point (x, y) sits at index y * levelRowWidth + x.
    /// </summary>
    private List<AbstractField> fields;
    private const bool isHexBoard = true;
    public GridHelper gridHelper { get; private set; }
    public bool firstLineOffset;
    public int colorCount = 10;

    public GameBoard (int levelRowWidth)
    {
        this.levelRowWidth = levelRowWidth;
        this.fields = new List<AbstractField>();
        this.initHelper();
    }
    public GameBoard (int levelRowWidth, List<AbstractField> fields)
    {
        this.levelRowWidth = levelRowWidth;
        this.fields = fields;
        this.initHelper();
    }
    public GameBoard (int levelRowWidth, bool firstLineOffset, List<AbstractField> fields)
    {
        this.levelRowWidth = levelRowWidth;
        this.fields = fields;
        this.firstLineOffset = firstLineOffset;
        this.initHelper();
    }

    /* makes a clone of this game board */
    public GameBoard<AbstractField> clone ()
    {
        List<AbstractField> fieldsCopy = new List<AbstractField>();
        for (int i = 0; i < this.fields.Count; i++) {
            fieldsCopy.Add(this.fields[i].clone());
        }
        GameBoard<AbstractField> gameBoardCopy = new GameBoard<AbstractField>(this.levelRowWidth, fieldsCopy);

        // The constructor does not take these two settings, so they are copied separately.
        gameBoardCopy.firstLineOffset = this.firstLineOffset;
        gameBoardCopy.colorCount = this.colorCount;

        return gameBoardCopy;
    }
    public GameBoard<NewAbstractField> convert<NewAbstractField>() where NewAbstractField : FieldInterface<NewAbstractField>, new()
    {
        GameBoard<NewAbstractField> newGameBoard = new GameBoard<NewAbstractField>(this.levelRowWidth);
        newGameBoard.firstLineOffset = this.firstLineOffset;

        newGameBoard.setField(new Point(0, getRowCount() - 1), new NewAbstractField());
        return newGameBoard;
    }

    private void initHelper ()
    {
        this.gridHelper = HexGrid.getInstance();
    }

    /* CONVERTING METHODS */
    public Point convertIndexToPoint (int index)
    {
        // With levelRowWidth 10, index 23 gives y = 2 and x = 3; convertPointToIndex maps (3, 2)
        // back to 23.
        int y = index / this.levelRowWidth;
        int x = index % this.levelRowWidth;

        return new Point(x, y);
    }
    public int convertPointToIndex (Point point)
    {
        return point.y * this.levelRowWidth + point.x;
    }
    /* CONVERTING METHODS */

    public AbstractField getField (int index)
    {
        if (index < 0 || index >= this.fields.Count) {
            // Out-of-range reads get a fresh default field, and changes to it do not reach the
            // board.
            return new AbstractField();
        }
        return this.fields[index];
    }
    public AbstractField getField(Point point)
    {
        return getField(convertPointToIndex(point));
    }
    public void setField (Point point, AbstractField field)
    {
        // x must fit the row width, since a larger x would land on the next row's index; y has no
        // upper limit because setField(int) grows the board.
        if (point.x >= this.levelRowWidth || point.x < 0) {
            Debug.LogWarning("Invalid 'x' value!");
            return;
        }
        if (point.y < 0) {
            Debug.LogWarning("Invalid 'y' value!");
            return;
        }
        this.setField(this.convertPointToIndex(point), field);
    }
    public void setField (int index, AbstractField field)
    {
        if (index < 0) {
            Debug.LogWarning("Invalid 'index' value!");
            return;
        }

        // Grows the list first so the indexer below never runs past the end.
        this.ensureFieldSize(index);

        this.fields[index] = field;
    }

    /* Wrap methods (e.g. it reuses the same code as HexGrid's 'static' methods but every code relies on "levelRowWidth", which is sometimes very handy to create generic methods, unless it would be undesireable on specific levels!! */
    public Point getNeigbourPoint (Point point, GridHelper.GridDirection direction)
    {
        return this.gridHelper.getNeigbourPoint(this.isLineOffset(point), point, direction);
    }
    /* Used for level editing when painting */
    public Point[] getAllNeighbourPoints (bool isYOffset, Point point)
    {
        // The offset is taken from the point's own row, and neighbours outside the width or the
        // current row count are dropped.
        Point[] allNeighbourPoints = this.gridHelper.getAllNeighbourPoints(this.isLineOffset(point), point);
        List<Point> pointList = new List<Point>();

        int levelRowWidth = this.levelRowWidth;
        int rowsCount = this.getRowCount();
        for (int i = 0; i < allNeighbourPoints.Length; i++) {
            if (allNeighbourPoints[i].x < 0 || allNeighbourPoints[i].x >= levelRowWidth || allNeighbourPoints[i].y < 0 || allNeighbourPoints[i].y >= rowsCount) {
                continue;
            }
            pointList.Add(allNeighbourPoints[i]);
        }
        return pointList.ToArray();
    }
    public Point[] getAllNeighbourPoints (Point[] points)
    {
        List<Point> neighbourPointsList = new List<Point>();
        foreach (Point point in points) {
            Point[] neighbourPointsArray = this.getAllNeighbourPoints(this.isLineOffset(point), point);
            foreach (Point neighbourPoint in neighbourPointsArray) {
                // Neighbours already collected or belonging to the input set are skipped, so the
                // result is the ring of cells touching the set, with no repeats.
                if (neighbourPointsList.Contains(neighbourPoint) || points.Contains(neighbourPoint)) {
                    continue;
                }
                neighbourPointsList.Add(neighbourPoint);
            }
        }
        return neighbourPointsList.ToArray();
    }

    /* GETTING */

    public bool isLineOffset (int y)
    {
        // With firstLineOffset true, even rows (0, 2, …) are offset; with false, odd rows are.
        return ((y % 2 == 0) == this.firstLineOffset);
    }
    public bool isLineOffset (Point point)
    {
        return this.isLineOffset(point.y);
    }

    public int getFieldCount ()
    {
        return this.fields.Count;
    }
    public int getRowCount ()
    {
        // Integer division counts only complete rows, so a partly filled last row is not counted.
        return this.fields.Count / this.levelRowWidth;
    }
    private void addEmptyFields (int count)
    {
        for (int i = 0; i < count; i++) {
            this.fields.Add(new AbstractField());
        }
    }

    /* MISC STUFF */

    public Point getCenterPoint ()
    {
        // With width 10 and 7 rows this gives (5, 3).
        return new Point (
            this.levelRowWidth / 2,
            this.getRowCount() / 2
        );
    }

    private void ensureFieldSize (int index)
    {
        if (index < this.fields.Count) {
            return;
        }

        Point point = convertIndexToPoint(index);
        // Pads to the end of the row that holds index: with width 10 and 5 fields, index 23 falls
        // in row 2, so 30 - 5 = 25 default fields are added.
        addEmptyFields(
            ( (point.y + 1) * this.levelRowWidth) - this.fields.Count
        );
    }

    public GameBoard<AbstractField> wrapGameBoard (int addBeforeX, int addAfterX, int addBeforeY, int addAfterY)
    {
        int rowCount = this.getRowCount();
        int rowWidth = this.levelRowWidth;

        // Example: a 10 x 4 board wrapped with 1 on each side becomes 12 x 6, and old point (0, 0)
        // lands at (1, 1).
        int newRowWidth = rowWidth + addBeforeX + addAfterX;
        int newRowCount = rowCount + addBeforeY + addAfterY;

        GameBoard<AbstractField> wrapped = new GameBoard<AbstractField>(newRowWidth);
        wrapped.firstLineOffset = this.firstLineOffset;
        wrapped.colorCount = this.colorCount;
        Point pos = new Point();
        for (pos.y = 0; pos.y < newRowCount; pos.y++) {
            for (pos.x = 0; pos.x < newRowWidth; pos.x++) {
                // Cells inside the shifted rectangle take the old field at (x - addBeforeX, y -
                // addBeforeY); every other cell gets a new default field.
                if (pos.x >= addBeforeX && pos.x < rowWidth + addBeforeX 
                    && pos.y >= addBeforeY && pos.y < rowCount + addBeforeY) {
                    wrapped.setField(pos, 
                        this.getField(new Point(pos.x - addBeforeX, pos.y - addBeforeY))
                    );
                } else {
                    wrapped.setField(pos, new AbstractField());
                }
            }
        }
        return wrapped;
    }
    public GameBoard<AbstractField> wrapGameBoard (int addRowsAndLines)
    {
        return wrapGameBoard(addRowsAndLines, addRowsAndLines, addRowsAndLines, addRowsAndLines);
    }

    public int getBubbleCount (List<AbstractField> list, bool listExclude)
    {
        int count = 0;
        for (int i = 0, c = fields.Count; i < c; i++) {
            // With listExclude false this counts fields found in list; with true it counts fields
            // not found in list, with membership decided by List.Contains.
            if (list.Contains(fields[i]) != listExclude) {
                count++;
            }
        }
        return count;
    }
}
}
