/*
 * Reads and writes levels and level-map items as a flat binary file at one path, using
 * BinaryWriter and BinaryReader. Each save method writes a count followed by records, and each
 * load method reads the same sequence of values in the same order, so paired save and load methods
 * must change together. A level record starts with a flag that chooses between a stored level
 * (board, then pool) and a generator (settings, pool, then a custom board or a template name).
 * Each field is stored as one Int32, through toInteger and the Field(int) constructor.
 */
using System; 
using System.Collections.Generic; 
using System.IO; 
using BubbleReaper.LevelMap; 
using BubbleReaper.Editor; 

namespace BubbleReaper
{
public class CompactStorage : StorageInterface
{
    private string saveFilePath = null;
    public CompactStorage (string saveFilePath)
    {
        this.saveFilePath = saveFilePath;
    }

    public void saveLevels (List<LevelPromise> levels)
    {
        // FileMode.Create replaces any existing file, so the whole list is rewritten on every
        // save.
        using (BinaryWriter stream = new BinaryWriter(File.Open(saveFilePath, FileMode.Create))) {
            stream.Write(levels.Count);
            for (int i = 0; i < levels.Count; i++) {
                saveLevelPromise(stream, levels[i]);
            }
            stream.Flush();
        }
    }
    public List<LevelPromise> loadLevels ()
    {
        List<LevelPromise> levelsList = new List<LevelPromise>();

        // An IOException during reading, including EndOfStreamException on a cut-short file, is
        // swallowed and the levels read so far are returned; if the failure comes first, the list
        // is empty.
        try {
            using (BinaryReader stream = new BinaryReader(Utilities.getFileReadStream(saveFilePath))) {
                int levelsListCount = stream.ReadInt32();
                for (int i = 0; i < levelsListCount; i++) {
                    levelsList.Add(loadLevelPromise(stream));
                }
            }
        }
        catch (IOException) {}

        return levelsList;
    }
    private void saveLevelPromise (BinaryWriter stream, LevelPromise levelPromise)
    {
        // This flag tells loadLevelPromise which of the two record layouts follows.
        stream.Write(levelPromise.isGenerated);

        if (levelPromise.isGenerated) {
            saveLevelGenerator(stream, levelPromise.levelGenerator);
        } else {
            saveLevel(stream, levelPromise.level);
        }
    }
    private LevelPromise loadLevelPromise (BinaryReader stream)
    {
        bool isGenerated = stream.ReadBoolean();
        if (isGenerated) {
            return new LevelPromise(loadLevelGenerator(stream));
        } else {
            return new LevelPromise(loadLevel(stream));
        }
    }
    private void saveLevel (BinaryWriter stream, Level level)
    {
        saveGameBoard(stream, level.gameBoard);
        saveBubblePool(stream, level.bubblePool);
    }
    private Level loadLevel (BinaryReader stream)
    {
        GameBoard<Field> gameBoard = loadGameBoard(stream);
        BubblePool<Field> bubblePool = loadBubblePool(stream);

        return new Level(gameBoard, bubblePool);
    }
    public void saveGameBoard (BinaryWriter stream, GameBoard<Field> gameBoard)
    {
        int fieldsCount = gameBoard.getFieldCount();

        // Layout: offset flag, row width, color count, field count, then one Int32 per field in
        // index order; loadGameBoard reads them back in this order.
        stream.Write(gameBoard.firstLineOffset);
        stream.Write(gameBoard.levelRowWidth);
        stream.Write(gameBoard.colorCount);
        stream.Write(fieldsCount);

        for (int i = 0; i < fieldsCount; i++) {
            saveField(stream, gameBoard.getField(i));
        }
    }
    public GameBoard<Field> loadGameBoard (BinaryReader stream)
    {
        bool firstLineOffset = stream.ReadBoolean();
        int levelRowWidth = stream.ReadInt32();
        int colorCount = stream.ReadInt32();
        int fieldsCount = stream.ReadInt32();
        List<Field> fieldList = new List<Field>();

        for (int i = 0; i < fieldsCount; i++) {
            fieldList.Add(loadField(stream));
        }

        // Width and fields go through the constructor; firstLineOffset and colorCount are set
        // afterwards by the initializer.
        return new GameBoard<Field> (levelRowWidth, fieldList) { firstLineOffset = firstLineOffset, colorCount = colorCount };
    }
    public void saveBubblePool (BinaryWriter stream, BubblePool<Field> bubblePool)
    {
        int fieldsCount = bubblePool.getFieldCount();

        stream.Write(bubblePool.maxStack);
        stream.Write(bubblePool.penalty);
        stream.Write(fieldsCount);

        for (int i = 0; i < fieldsCount; i++) {
            saveField(stream, bubblePool.getField(i));
        }
    }
    public BubblePool<Field> loadBubblePool (BinaryReader stream)
    {
        BubblePool<Field> bubblePool = new BubblePool<Field>();
        // Read order matches saveBubblePool: maxStack, penalty, count, then the fields.
        bubblePool.maxStack = stream.ReadInt32();
        bubblePool.penalty = stream.ReadInt32();

        int cannonFieldsCount = stream.ReadInt32();
        for (int i = 0; i < cannonFieldsCount; i++) {
            // Each field goes through BubblePool.setField, so that method's index and empty-field
            // rules apply to every loaded value.
            bubblePool.setField(i, loadField(stream));
        }

        return bubblePool;
    }
    private void saveField (BinaryWriter stream, Field field)
    {
        int value = field.toInteger();
        stream.Write(value);
    }
    private Field loadField (BinaryReader stream)
    {
        int value = stream.ReadInt32();
        return new Field(value);
    }
    private void saveLevelGenerator (BinaryWriter stream, LevelGenerator generator)
    {
        // The custom-template flag comes first so that loadLevelGenerator knows, after reading the
        // pool, whether a board or a template name string follows.
        stream.Write(generator.hasCustomTemplate());
        stream.Write(generator.colorCount);
        stream.Write(generator.chanceSkull);
        stream.Write(generator.chanceIce);
        stream.Write(generator.chanceStone);
        saveBubblePool(stream, generator.bubblePool);
        if (generator.hasCustomTemplate()) {
            saveGameBoard(stream, generator.templateGameBoard);
        } else {
            stream.Write(generator.templateName);
        }
    }
    private LevelGenerator loadLevelGenerator (BinaryReader stream)
    {
        bool hasCustomTemplate = stream.ReadBoolean();

        LevelGenerator generator = new LevelGenerator();
        // The four settings are read as Int32 values in the order saveLevelGenerator wrote them.
        generator.colorCount = stream.ReadInt32();
        generator.chanceSkull = stream.ReadInt32();
        generator.chanceIce = stream.ReadInt32();
        generator.chanceStone = stream.ReadInt32();
        generator.bubblePool = loadBubblePool(stream);
        if (hasCustomTemplate) {
            generator.setTemplate(loadGameBoard(stream));
        } else {
            generator.setTemplate(stream.ReadString());
        }

        return generator;
    }
    public void saveLevelMap (List<LevelMapItem> levelMapItems)
    {
        // Uses the same saveFilePath as saveLevels and also truncates it, so one instance's file
        // holds either levels or map items.
        using (BinaryWriter stream = new BinaryWriter(File.Open(saveFilePath, FileMode.Create))) {
            stream.Write(levelMapItems.Count);
            foreach (LevelMapItem levelMapItem in levelMapItems) {
                this.saveLevelMapItem(stream, levelMapItem);
            }
            stream.Flush();
        }
    }
    private void saveLevelMapItem (BinaryWriter stream, LevelMapItem levelMapItem)
    {
        stream.Write((int)levelMapItem.type);
        this.saveVector2(stream, levelMapItem.position);
        // Only level buttons carry a level index; loadLevelMapItem reads the extra Int32 under the
        // same condition.
        if (levelMapItem.type == LevelMapItem.types.levelButton) {
            stream.Write(levelMapItem.levelIndex);
        }
    }
    private void saveVector2 (BinaryWriter stream, UnityEngine.Vector2 vector)
    {
        // Each component is written as a 4-byte float and read back with ReadSingle.
        stream.Write(vector.x);
        stream.Write(vector.y);
    }
    private UnityEngine.Vector2 loadVector2 (BinaryReader stream)
    {
        float x = stream.ReadSingle();
        float y = stream.ReadSingle();
        return new UnityEngine.Vector2(x, y);
    }
    public List<LevelMapItem> loadLevelMapItems ()
    {
        List<LevelMapItem> levelMapItems = new List<LevelMapItem>();
        int levelMapItemsCount;
        // Unlike loadLevels, read errors here are not caught and reach the caller.
        using (BinaryReader stream = new BinaryReader (Utilities.getFileReadStream(saveFilePath))) {
            levelMapItemsCount = stream.ReadInt32();
            for (int i = 0; i < levelMapItemsCount; i++) {
                levelMapItems.Add(this.loadLevelMapItem(stream));
            }
        }
        return levelMapItems;
    }
    private LevelMapItem loadLevelMapItem (BinaryReader stream)
    {
        // The type is stored as the enum's int value, so 0 reads as levelButton and 1 as
        // connectingDot.
        LevelMapItem.types type = (LevelMapItem.types)stream.ReadInt32();
        UnityEngine.Vector2 position = this.loadVector2(stream);

        if (type == LevelMapItem.types.levelButton) {
            int levelIndex = stream.ReadInt32();
            return new LevelMapItem(type, position, levelIndex);
        } else {
            return new LevelMapItem(type, position);
        }
    }
}
}
