/*
 * Keeps an index of a game board's non-empty fields, grouped by field index. Regular fields go
 * into fieldsByColor and special fields into fieldsBySpecialItem, each mapping a value to the
 * board points where it occurs. The constructor builds the index once, and rescan rebuilds both
 * maps from scratch, so the answers reflect the board as of the last scan.
 */
using BubbleReaper.BubbleBehaviours;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BubbleReaper
{
    public class GameBoardMetaInfo
    {
        GameBoard<Field> gameBoard;

        Dictionary<int, List<Point>> fieldsByColor;
        Dictionary<int, List<Point>> fieldsBySpecialItem;
        

        public
        GameBoardMetaInfo(GameBoard<Field>  gameBoard)
        {
            this.gameBoard = gameBoard;
            rescan();
        }


        public void
        rescan()
        {
            fieldsByColor = new Dictionary<int, List<Point>>();
            fieldsBySpecialItem = new Dictionary<int, List<Point>>();

            for (int i = gameBoard.getFieldCount(), j = 0; j < i; j++)
            {
                var item = gameBoard.getField(j);

                if (item.isEmpty()) continue;

                // Fields that are neither regular nor special are not catalogued.
                if (item.isRegular()) catalogItem(fieldsByColor, j, item.index);
                else if (item.isSpecial()) catalogItem(fieldsBySpecialItem, j, item.index);
            }
        }


        void
        catalogItem(Dictionary<int, List<Point>> catalog, int index, int fieldIndex)
        {
            Point point = gameBoard.convertIndexToPoint(index);

            if (catalog.ContainsKey(fieldIndex))
            {
                catalog[fieldIndex].Add(point);
            }
            else
            {
                catalog.Add(fieldIndex, new List<Point> { point });
            }
        }


        public Field getRandomFieldPresent()
        {
            // With no regular fields present, the result falls back to field index 0.
            if (fieldsByColor.Count == 0) return new Field(0);

            // The integer Random.Range excludes its upper bound. Each present color is equally
            // likely, however many points it covers.
            int index = Random.Range(0, fieldsByColor.Count);
            var key = fieldsByColor.ElementAt(index).Key;

            return new Field(key);
        }


        public bool
        colorIsPresent(int colorIndex)
        {
            return fieldsByColor.ContainsKey(colorIndex);
        }


        public List<Point>
        getAllDroppableSpecielFields()
        {
            List<Point> retFields = new List<Point>();

            // iterate over all special fields
            foreach (var it in fieldsBySpecialItem)
            {
                // Special item key 0 is skipped; the points of all other special items are
                // returned in one list.
                if (it.Key == 0) continue;

                // append all points
                foreach (var point in it.Value) retFields.Add(point);
            }

            return retFields;
        }


        public int
        getColorFieldsCount()
        {
            int count = 0;
            // Only color keys 0 through 9 are summed. For example, color 2 with 4 points and color
            // 5 with 3 points give 7.
            for (int i = 10, j = 0; j < i; j++)
            {
                count += fieldsByColor.ContainsKey(j) ? fieldsByColor[j].Count : 0;
            }
            return count;
        }
    }
}
