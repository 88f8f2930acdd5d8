namespace BubbleReaper
{
/// <summary>
/// One board or pool cell: empty, a bubble of colour index (0 to 9) or a special item, and an
/// optional modifier (ice). Fields compare by value; all empty fields are equal.
/// Integer form (toInteger and Field(int)), for index 0 to 99:
/// empty = -1; bubble = 100 * modifier + colour, so plain colours 0 to 9 are themselves and iced
/// colour c is 100 + c; special = 1000 + 100 * modifier + item, e.g. centerStar 1000, skull 1001,
/// stone 1002, random 1003, randomIce 1004, randomEffect 1005.
/// </summary>
public class Field : FieldInterface<Field>
{
    public enum types
    {
        empty,
        bubble,
        special
    };
    /// <summary>
    /// The numbers are the special item's index, its sprite slot and part of the stored integer,
    /// so keep the order.
    /// </summary>
    public enum specialItems
    {
        centerStar = 0,
        skull,
        stone,
        random,
        randomIce,
        randomEffect
    };
    public enum bubbleModifiers
    {
        none,
        ice
    };

    private const int emptyInteger = -1;
    private const int modifierStep = 100;
    private const int specialBase = 1000;

    private types type;
    /// <summary>
    /// Colour for bubbles, item number for specials.
    /// </summary>
    public int index { get; private set; }
    public bubbleModifiers bubbleModifier;

    public Field ()
    {
        this.type = types.empty;
    }
    /// <summary>
    /// A plain bubble of colour 0 to 9, or any value toInteger gave.
    /// </summary>
    public Field (int value)
    {
        if (value <= emptyInteger) {
            this.type = types.empty;
            return;
        }
        this.type = types.bubble;
        if (value >= specialBase) {
            this.type = types.special;
            value -= specialBase;
        }
        this.index = value % modifierStep;
        this.bubbleModifier = (bubbleModifiers)(value / modifierStep);
    }
    public Field (specialItems item)
    {
        this.type = types.special;
        this.index = (int)item;
    }
    public Field (types type, int index, bubbleModifiers bubbleModifier)
    {
        this.type = type;
        this.index = index;
        this.bubbleModifier = bubbleModifier;
    }

    public bool isEmpty ()
    {
        return this.type == types.empty;
    }
    /// <summary>
    /// A coloured bubble, iced or not.
    /// </summary>
    public bool isRegular ()
    {
        return this.type == types.bubble;
    }
    public bool isSpecial ()
    {
        return this.type == types.special;
    }
    public bool isSpecial (specialItems item)
    {
        return this.type == types.special && this.index == (int)item;
    }
    public bool isModified ()
    {
        return this.bubbleModifier != bubbleModifiers.none;
    }
    public bool isModified (bubbleModifiers bubbleModifier)
    {
        return this.bubbleModifier == bubbleModifier;
    }
    /// <summary>
    /// True for two bubbles of the same colour, whatever their modifiers; never for empty or
    /// special fields.
    /// </summary>
    public bool colorMatches (Field field)
    {
        return this.isRegular() && field.isRegular() && this.index == field.index;
    }
    /// <summary>
    /// Returns a copy without the modifier; this field stays as it is.
    /// </summary>
    public Field removeModification ()
    {
        return new Field(this.type, this.index, bubbleModifiers.none);
    }
    public Field clone ()
    {
        return new Field(this.type, this.index, this.bubbleModifier);
    }

    public int toInteger ()
    {
        if (this.isEmpty()) {
            return emptyInteger;
        }
        int value = (int)this.bubbleModifier * modifierStep + this.index;
        return this.isSpecial() ? specialBase + value : value;
    }

    public override bool Equals (object obj)
    {
        Field field = obj as Field;
        return field != null && field.toInteger() == this.toInteger();
    }
    public override int GetHashCode ()
    {
        return this.toInteger();
    }
}
}
