/*
 * Finds the bubbles that should fall after the board changes. A flood fill over neighbour points
 * splits the occupied fields into connected groups, and the points of every group except the one
 * holding the board's center point are returned.
 */
using BubbleReaper.BubbleBehaviours;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BubbleReaper.Mechanics
{
	public class BubbleDrop
	{
		public BubbleDrop() { }

		public List<Point> getPointsToDrop(GameBoard<Field> gameBoard)
		{
			List<List<Point>> foundGroups = findFieldGroups(gameBoard);

			// If the center field is empty, no group contains this point, so every occupied point
			// is returned.
			Point starterPoint = new Point(gameBoard.levelRowWidth / 2, gameBoard.getRowCount() / 2);
			List<Point> pointsToDestroy = new List<Point>();

			foreach(List<Point> foundGroup in foundGroups)
			{
				if(foundGroup.Contains(starterPoint))
				{
					continue;
				}

				foreach(Point fieldInFoundGroup in foundGroup)
				{
					pointsToDestroy.Add(fieldInFoundGroup);
				}
			}

			return pointsToDestroy;
		}

		/// <summary>
		/// Splits all occupied fields into connected groups
		/// </summary>
		/// <returns>Returns all separated field groups</returns>
		private List<List<Point>> findFieldGroups(GameBoard<Field> gameBoard)
		{
			int fieldCount = gameBoard.getFieldCount();

			// Holds every occupied point not yet assigned to a group; exploreFieldGroup removes
			// points from it, so each point lands in exactly one group.
			List<Point> uncertainPoints = new List<Point>();
			for (int i = 0; i < fieldCount; i++)
			{
				if (gameBoard.getField(i).isEmpty()) continue;

				uncertainPoints.Add(gameBoard.convertIndexToPoint(i));
			}

			List<List<Point>> fieldGroups = new List<List<Point>>();

			int safetyLoopCount = 0;
			while (uncertainPoints.Count > 0 && safetyLoopCount < uncertainPoints.Count)
			{
				Point startingPoint = uncertainPoints[0];
				uncertainPoints.RemoveAt(0);

				List<Point> fieldGroup = exploreFieldGroup(gameBoard, startingPoint, uncertainPoints);
				fieldGroups.Add(fieldGroup);
			}

			return fieldGroups;
		}

		private List<Point> exploreFieldGroup(GameBoard<Field> gameBoard, Point startingPoint, List<Point> uncertainPoints)
		{
			List<Point> definitePoints = new List<Point>() { startingPoint };
			// Queue seeded with the start's neighbours, looked up with that row's offset flag; a
			// point may be queued more than once.
			List<Point> pointsToCheck = gameBoard.getAllNeighbourPoints(gameBoard.isLineOffset(startingPoint), startingPoint).ToList();
			while (pointsToCheck.Count > 0)
			{
				Point checkPoint = pointsToCheck[0];
				pointsToCheck.RemoveAt(0);

				if (!uncertainPoints.Contains(checkPoint)) continue; //this point has already been checked, as it can be queued more than once

				uncertainPoints.Remove(checkPoint);

				if (gameBoard.getField(checkPoint).isEmpty())
				{
					continue;
				}

				// Only points still unassigned are queued, and a point leaves uncertainPoints
				// before its neighbours are added, which stops the fill from revisiting it.
				definitePoints.Add(checkPoint);

				Point[] checkPointNeighbours = gameBoard.getAllNeighbourPoints(gameBoard.isLineOffset(checkPoint), checkPoint);
				foreach (Point checkPointNeighbour in checkPointNeighbours)
				{
					if (uncertainPoints.Contains(checkPointNeighbour))
					{
						pointsToCheck.Add(checkPointNeighbour);
					}
				}
			}

			return definitePoints;
		}

	}

}
