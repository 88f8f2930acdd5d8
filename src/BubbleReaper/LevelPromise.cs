/*
 * Holds either a fixed level or a level generator, and isGenerated tells which one is set.
 * getLevel returns the stored level or the result of the generator's generate call, and clone
 * deep-copies whichever is held.
 */
using UnityEngine;
using BubbleReaper.Editor;

namespace BubbleReaper
{
public class LevelPromise
{
    public LevelPromise ()
    {
        this.level = new Level();
        this.isGenerated = false;
    }
    public LevelPromise (Level level)
    {
        this.level = level;
        this.isGenerated = false;
    }
    public LevelPromise (LevelGenerator levelGenerator)
    {
        this.levelGenerator = levelGenerator;
        this.isGenerated = true;
    }

    public Level level { get; private set; }
    public LevelGenerator levelGenerator { get; private set; }
    public bool isGenerated { get; private set; } 

    public LevelPromise clone ()
    {
        if (this.isGenerated) {
            return new LevelPromise(this.levelGenerator.clone());
        } else {
            return new LevelPromise(this.level.clone());
        }
    }

    public Level getLevel ()
    {
        if (this.isGenerated) {
            return this.levelGenerator.generate();
        } else {
            // The stored instance itself is returned, so changes the caller makes affect this
            // promise.
            return this.level;
        }
    }
}
}
