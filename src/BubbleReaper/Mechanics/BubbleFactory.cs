/*
 * Builds bubble GameObjects at grid positions and runs a delayed, time-throttled destruction
 * queue. The destroy methods clear or update the logical boards at once, but the visible drop
 * waits. Each bulk call becomes one BubbleDestroyLayer, and iterateBubbleDestroy, called per
 * frame, drops at most one layer per 0.05 seconds of elapsed time, in queue order. Bubbles given
 * to destroyBubblesOnEmptyStack drop only on a frame that finds the layer queue empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleReaper.BubbleBehaviours;

namespace BubbleReaper.Mechanics
{
	public class BubbleFactory
	{
		private Vector2 centerCoords;
		private GameObject bubblePrefab;
		private float scale;
		private float canvasScale;
		private float bubbleDistance;
		private Transform parentTransform;
		private float[] dangerZoneBorders;
		private float[] arenaBorders;

		/// <summary>
		/// First in, first out: iterateBubbleDestroy always takes index 0.
		/// </summary>
		private List<BubbleDestroyLayer> bubbleToDestroyStacks = new List<BubbleDestroyLayer>();
		private List<Bubble> bubblesToDestroyOnEmptyStack = new List<Bubble>();

		/// <summary>
		/// Carries leftover frame time between calls so fractional intervals are not lost.
		/// </summary>
		private float destroyTimeCounter;
		private float minDestroyInterval = 0.05f;
		private int bubblesCreated; //for naming

		public BubbleFactory(Vector2 centerCoords, GameObject bubblePrefab, float bubbleDistance, float scale, float canvasScale, float[] dangerZoneBorders, float[] arenaBorders)
		{
			this.centerCoords = centerCoords;
			this.bubblePrefab = bubblePrefab;
			this.scale = scale;
			this.canvasScale = canvasScale;
			this.bubbleDistance = bubbleDistance;
			this.dangerZoneBorders = dangerZoneBorders;
			this.arenaBorders = arenaBorders;
		}

		public void setParentTransform(Transform parentTransform)
		{
			this.parentTransform = parentTransform;
		}

		public Bubble createBubbleAt(GameBoard<Field> gameBoard, Point point, Field field)
		{
			// Empty fields get no object, so callers must expect null.
			if (field.isEmpty())
			{
				return null;
			}

			Vector2 pos = getVectorFromPoint(gameBoard, point);

			var bubble = createBubbleAt(pos, field);
			bubble.castAsAnchored(point.clone(), gameBoard.getCenterPoint());

			return bubble;
		}

		public UnityEngine.Vector2 getVectorFromPoint(GameBoard<Field> gameBoard, Point point)
		{
			var basePosition = getVectorFromPointUnscaled(gameBoard, point);

			return new Vector2(basePosition.x * bubbleDistance * scale, basePosition.y * bubbleDistance * scale) + (centerCoords * scale * canvasScale);
		}

		public UnityEngine.Vector2 getVectorFromPointUnscaled(GameBoard<Field> gameBoard, Point point)
		{
			// Example: with levelRowWidth 8 and rowCount 4, point (5, 2) on a non-offset row gives
			// x = 5 - 4 = 1 and y = -(2 - 2) * hexRatio = 0; on an offset row x becomes 1.5.
			float offsetX = gameBoard.isLineOffset(point) ? 0.5f : 0;

			float x = point.x - gameBoard.levelRowWidth / 2 + offsetX; //To change the parent width must be changed in any/both directions
			// Negated so that larger row indices sit lower in world space.
			float y = -(point.y - (gameBoard.getRowCount() / 2)) * HexGrid.getInstance().hexRatio;

			return new Vector2(x, y);
		}

		public Bubble createBubbleAt(Vector2 position, Field field)
		{
			GameObject newBubbleObject = GameObject.Instantiate(bubblePrefab, position, bubblePrefab.transform.rotation);
			newBubbleObject.name = "BubbleInstance_" + bubblesCreated++;

			newBubbleObject.transform.SetParent(parentTransform);
			// Resets scale after parenting so the bubble keeps unit local scale under the parent.
			newBubbleObject.transform.localScale = Vector2.one;

			var bubble = newBubbleObject.GetComponent<Bubble>();
			bubble.markAsAnimating();
			bubble.getModule<BubbleField>().setField(field);
			bubble.getModule<BubbleAnchored>().setDangerZone(centerCoords * scale * canvasScale, arenaBorders, dangerZoneBorders);

			return bubble;
		}

		public void destroyIceInstantly(Bubble bubble, GameBoard<Field> gameBoard)
		{
			BubbleAnchored anchored = bubble.getModule<BubbleAnchored>();
			BubbleField bubbleField = bubble.getModule<BubbleField>();

			Field ice = bubbleField.getField().removeModification();

			// The board and the bubble's own field are both updated in this call, unlike the
			// ice-breaking bulk path, where the bubble update waits for its layer.
			gameBoard.setField(anchored.point, ice);

			removeIceFromBubble(bubble);
		}

		private void destroyBubbleCommon(Bubble bubble, GameBoard<Field> gameBoard, GameBoard<BubbleFieldAdapter> bubbleObjectBoard)
		{
			Point bubblePoint = bubble.getModule<BubbleAnchored>().point;

			// Clears the cell on both boards right away, so board logic sees the bubble gone
			// before its drop is shown.
			bubbleObjectBoard.setField(bubblePoint, new BubbleFieldAdapter());
			gameBoard.setField(bubblePoint, new Field());
		}

		public void destroyBubbleBulk(List<Bubble> bubbles, GameBoard<Field> gameBoard, GameBoard<BubbleFieldAdapter> bubbleObjectBoard)
		{
			BubbleDestroyLayer bubbleDestroyLayer = new BubbleDestroyLayer(bubbles);
			bubbleToDestroyStacks.Add(bubbleDestroyLayer);

			foreach (Bubble bubble in bubbles)
			{
				destroyBubbleCommon(bubble, gameBoard, bubbleObjectBoard);
			}
		}

		public void destroyBubbleBulkIceBreaking(List<Bubble> bubbles, List<Bubble> iceNeighbours, GameBoard<Field> gameBoard, GameBoard<BubbleFieldAdapter> bubbleObjectBoard)
		{
			BubbleDestroyLayer bubbleDestroyLayer = new BubbleDestroyLayer(bubbles, iceNeighbours);
			bubbleToDestroyStacks.Add(bubbleDestroyLayer);

			foreach (Bubble bubble in bubbles)
			{
				destroyBubbleCommon(bubble, gameBoard, bubbleObjectBoard);
			}

			foreach (Bubble iceBubble in iceNeighbours)
			{
				BubbleAnchored anchored = iceBubble.getModule<BubbleAnchored>();
				BubbleField bubbleField = iceBubble.getModule<BubbleField>();

				// Ice is removed from the board now; the neighbour bubbles' own fields change only
				// when this layer is processed.
				Field ice = bubbleField.getField().removeModification();
				gameBoard.setField(anchored.point, ice);
			}
		}

		public void destroyBubblesOnEmptyStack(Bubble bubble, GameBoard<Field> gameBoard, GameBoard<BubbleFieldAdapter> bubbleObjectBoard)
		{
			destroyBubbleCommon(bubble, gameBoard, bubbleObjectBoard);
			// The board cell is freed immediately; the drop itself waits until no layers are
			// queued.
			this.bubblesToDestroyOnEmptyStack.Add(bubble);
		}

		public void iterateBubbleDestroy()
		{
			// No time accumulates while the layer queue is empty, so a new layer starts from
			// whatever time was left over.
			if (bubbleToDestroyStacks.Count == 0)
			{
				processDestroyOnEmptyStack();
				return;
			}

			destroyTimeCounter += Time.deltaTime;

			int bubbleCount = bubbleToDestroyStacks.Count;
			// Example: a counter of 0.12 gives floor(0.12 / 0.05) = 2 and leaves 0.02. With only
			// one layer queued, just one is processed, yet both intervals are still consumed.
			int destroyCount = (int)Math.Floor(destroyTimeCounter / minDestroyInterval);
			destroyTimeCounter -= (destroyCount * minDestroyInterval);

			if (destroyCount < bubbleCount)
			{
				bubbleCount = destroyCount;
			}

			for (int i = 0; i < bubbleCount; i++)
			{
				BubbleDestroyLayer currentLayer = bubbleToDestroyStacks[0];

				processDestroyBulk(currentLayer.bubblesToDestroy);
				processDestroyNeighbourIceBreaks(currentLayer.iceNeighbours);

				bubbleToDestroyStacks.Remove(currentLayer);
			}
		}

		private void processDestroyBulk(List<Bubble> bubbles)
		{
			int bubbleCount = bubbles.Count;
			int actuallyDestroyedBubbleCount = 0;
			for (int i = 0; i < bubbleCount; i++)
			{
				// Null entries, including destroyed Unity objects, are skipped.
				if (bubbles[i] == null) continue;

				bubbles[i].dropBubble();
				actuallyDestroyedBubbleCount++;
			}

			// One pop sound per batch, and none if every entry was null.
			if (actuallyDestroyedBubbleCount > 0)
			{
				AudioWrapper.playBubblePop();
			}
		}

		private void processDestroyOnEmptyStack()
		{
			if (bubblesToDestroyOnEmptyStack.Count == 0) return;

			processDestroyBulk(bubblesToDestroyOnEmptyStack);
			this.bubblesToDestroyOnEmptyStack = new List<Bubble>();
		}

		private void processDestroyNeighbourIceBreaks(List<Bubble> bubblesToBeUnfrozen)
		{
			foreach (Bubble ice in bubblesToBeUnfrozen)
			{
				if (ice == null) continue;

				removeIceFromBubble(ice);
			}
		}

		private void removeIceFromBubble(Bubble bubble)
		{
			BubbleField bubbleField = bubble.getModule<BubbleField>();
			Field ice = bubbleField.getField().removeModification();
			bubbleField.setField(ice);
		}

		public bool isDestroyStackEmpty()
		{
			// True only when both the layered queue and the empty-stack list are drained.
			return this.bubbleToDestroyStacks.Count == 0 && this.bubblesToDestroyOnEmptyStack.Count == 0;
		}
	}

	/// <summary>
	/// One batch dropped together in a single iterateBubbleDestroy step. The one-argument
	/// constructor gives an empty ice list, so processing can iterate it without a null check.
	/// </summary>
	class BubbleDestroyLayer
	{
		public List<Bubble> bubblesToDestroy;
		public List<Bubble> iceNeighbours;

		public BubbleDestroyLayer(List<Bubble> bubblesToDestroy)
		{
			this.bubblesToDestroy = bubblesToDestroy;
			this.iceNeighbours = new List<Bubble>();
		}

		public BubbleDestroyLayer(List<Bubble> bubblesToDestroy, List<Bubble> iceNeighbours)
		{
			this.bubblesToDestroy = bubblesToDestroy;
			this.iceNeighbours = iceNeighbours;
		}
	}
}
