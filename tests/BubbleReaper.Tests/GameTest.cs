using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BubbleReaper.BubbleBehaviours;
using BubbleReaper.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game lives in static engine state, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BubbleReaper.Tests
{
    /// <summary>
    /// Starts the game through the host (a fresh preferences file, a fixed seed) and captures every
    /// printed line; the tests drive it with the host's commands.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> log = new List<string>();
        readonly string prefsPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string levelsPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// Starts the game; setup runs after the scene is built and before the first frame (e.g.
        /// stored progress or a changed data path); frames then run until the map shows.
        /// </summary>
        protected void start(Action setup = null, int frames = 30)
        {
            EngineHost.Output = log.Add;
            Game.Start(prefsPath, Game.DefaultSeed);
            setup?.Invoke();
            run("frames " + frames);
        }

        /// <summary>
        /// Starts the game and opens level index from its map button, then lets the intro spin run
        /// out so the board stands still.
        /// </summary>
        protected void startLevel(int index, Action setup = null)
        {
            start(setup);
            run("click " + (index + 1), "frames 600");
        }

        /// <summary>
        /// A board from its rows from the top, odd rows half a cell to the right, with the cells of
        /// the level writer (LevelWriter.field).
        /// </summary>
        protected static GameBoard<Field> boardOf(params string[] rows)
        {
            GameBoard<Field> board = new GameBoard<Field>(rows[0].Length);
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    board.setField(new Point(x, y), LevelWriter.field(rows[y][x]));
                }
            }
            return board;
        }

        /// <summary>
        /// Makes a level of the test's own the only level, stored with the game's storage: the
        /// board's rows (the centre star in the middle cell) and the pool's first stack of shots.
        /// Call it before the first frame.
        /// </summary>
        protected void ownLevel(string shots, int penalty, params string[] rows)
        {
            BubblePool<Field> pool = new BubblePool<Field>(shots.Select(LevelWriter.field).ToList()) { maxStack = shots.Length, penalty = penalty };
            new CompactStorage(levelsPath).saveLevels(new List<LevelPromise> { new LevelPromise(new Level(boardOf(rows), pool)) });
            LevelEditorSettings.saveFilePath = levelsPath;
        }

        protected void startOwnLevel(string shots, int penalty, params string[] rows)
        {
            startLevel(0, () => ownLevel(shots, penalty, rows));
        }

        /// <summary>
        /// One star on each of the first levels, which unlocks the next one.
        /// </summary>
        protected static void stars(int levels)
        {
            for (int i = 0; i < levels; i++)
            {
                PlayerPreferencesWrapper.getInstance().setLevelStarCount(i, 1);
            }
        }

        /// <summary>
        /// Two 1s above the centre star and two 0s beside it: a 1 pops half the board, then a 0
        /// the rest.
        /// </summary>
        protected static readonly string[] twoPairs = { ".......", ".......", "..11...", ".00*...", ".......", ".......", "......." };

        /// <summary>
        /// Clears the two pairs with two matches and shoots at the centre star: the win pop-up
        /// shows three stars.
        /// </summary>
        protected void winOwnLevel()
        {
            startOwnLevel("1", 0, twoPairs);
            shootAt(matchable);
            shootAt(matchable);
            shootAt(b => field(b).isSpecial(Field.specialItems.centerStar), 200);
        }

        protected void run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Game.Execute(command);
            }
        }

        protected static GameObject find(string name)
        {
            return Game.active().LastOrDefault(o => o.name == name || o.name == name + "(Clone)");
        }

        protected static GameObject child(GameObject parent, string name)
        {
            return parent.transform.Cast<Transform>().First(t => t.name == name).gameObject;
        }

        /// <summary>
        /// The component T of the template named name under the scene's inactive holder.
        /// </summary>
        protected static T template<T>(string name) where T : Component
        {
            return child(EngineHost.RootObjects().First(o => o.name == "Templates"), name).GetComponent<T>();
        }

        protected static bool shows(string name)
        {
            return find(name) != null;
        }

        protected static string text(string name)
        {
            return find(name).GetComponent<Text>().text;
        }

        protected bool logged(string part)
        {
            return log.Any(line => line.Contains(part));
        }

        /// <summary>
        /// The bubbles anchored on the board as the screen shows them.
        /// </summary>
        protected static List<Bubble> board()
        {
            GameObject container = find("BoardContainer");
            return container == null ? new List<Bubble>() : container.GetComponentsInChildren<Bubble>()
                .Where(b => b.gameObject.activeSelf && b.hasModuleActive<BubbleAnchored>()).ToList();
        }

        protected static Field field(Bubble bubble)
        {
            return bubble.getModule<BubbleField>().getField();
        }

        /// <summary>
        /// The queue of bullets at the shooting spot, the next one first.
        /// </summary>
        protected static List<Field> queue()
        {
            return find("BulletBubbleContainer").GetComponentsInChildren<Bubble>().Where(b => b.hasModuleActive<BubbleBullet>())
                .OrderByDescending(b => b.transform.position.x).Select(field).ToList();
        }

        /// <summary>
        /// Aims with a drag to the world point, releases, and runs frames while the shot flies,
        /// lands and resolves.
        /// </summary>
        protected void shootAt(Vector2 target, int frames = 600)
        {
            Vector3 pixel = Camera.main.WorldToScreenPoint(target);
            string at = string.Format(CultureInfo.InvariantCulture, "{0} {1}", pixel.x, pixel.y);
            run("touch " + at, "move " + at, "release " + at, "frames " + frames);
        }

        /// <summary>
        /// Shoots at the nearest bubble the filter picks that a shot reaches unhidden, straight or
        /// off a side wall; the frames let it land, resolve and the board settle.
        /// </summary>
        protected void shootAt(Func<Bubble, bool> filter, int frames = 600)
        {
            LevelEditorSettings settings = LevelEditorSettings.Instance;
            float bulletRadius = settings.shootingColliderScale * settings.scale;
            float wallX = SceneBuilder.arenaHalfWidth - bulletRadius;
            Vector2 spot = settings.shootingSpot;
            List<Bubble> all = board();
            foreach (Bubble target in all.Where(filter).OrderBy(b => ((Vector2)b.transform.position - spot).magnitude))
            {
                Vector2 at = target.transform.position;
                foreach (float wall in new[] { 0, wallX, -wallX })
                {
                    // Off a wall: aim where the line to the target's mirror image meets the wall.
                    Vector2 via = wall == 0 ? at : Vector2.Lerp(spot, new Vector2(2 * wall - at.x, at.y), wall / (2 * wall - at.x));
                    float reach = bulletRadius + settings.bubbleDistance * settings.scale / 2;
                    if (clear(all, target, spot, via, reach) && clear(all, target, via, at, reach))
                    {
                        shootAt(via, frames);
                        return;
                    }
                }
            }
            throw new InvalidOperationException("no free shot");
        }

        /// <summary>
        /// True when no other bubble lies within reach of the path before its end.
        /// </summary>
        static bool clear(List<Bubble> all, Bubble target, Vector2 from, Vector2 to, float reach)
        {
            Vector2 direction = (to - from).normalized;
            foreach (Bubble other in all)
            {
                Vector2 offset = (Vector2)other.transform.position - from;
                float along = Vector2.Dot(offset, direction);
                if (other != target && along > 0 && along < (to - from).magnitude && (offset - direction * along).magnitude < reach)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A bubble of the next bullet's colour that has a neighbour of that colour: a hit there
        /// makes three.
        /// </summary>
        protected static bool matchable(Bubble bubble)
        {
            Field bullet = queue()[0];
            float neighbour = LevelEditorSettings.Instance.bubbleDistance * LevelEditorSettings.Instance.scale * 1.1f;
            return field(bubble).colorMatches(bullet) && !field(bubble).isModified() && board().Any(n => n != bubble
                && field(n).colorMatches(bullet) && !field(n).isModified() && (n.transform.position - bubble.transform.position).magnitude < neighbour);
        }

        public void Dispose()
        {
            EngineHost.Output = Console.WriteLine;
            File.Delete(prefsPath);
            File.Delete(levelsPath);
        }
    }
}
