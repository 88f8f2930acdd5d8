/*
 * Keeps an ordered list of fields as a bubble pool, alongside the maxStack and penalty settings.
 * setField accepts indexes up to one past the end and appends there, and it turns an empty field
 * into a removal. getField answers out-of-range indexes with a new default field, and clone
 * deep-copies the fields and both settings.
 */
using System; 
using System.Collections.Generic; 

namespace BubbleReaper
{
[Serializable]
public class BubblePool<AbstractField> where AbstractField : FieldInterface<AbstractField>, new()
{
    private List<AbstractField> fields;
    public int maxStack = 1;
    public int penalty = 10;
    
    public BubblePool ()
    {
        this.fields = new List<AbstractField>();
    }
    public BubblePool (List<AbstractField> fields)
    {
        // The list is stored by reference, not copied.
        this.fields = fields;
    }
    /* setField() simply adds new "fields" if a valid "index" is given */
    public void setField (int index, AbstractField field)
    {
        if (index < 0 || index > this.fields.Count) {
            return;
        } 
        if (field.isEmpty()) {
            // Removing shifts later fields down: with 3 fields, setField(1, empty) leaves 2, and
            // the old third field is now at index 1; at index == Count an empty field changes
            // nothing.
            if (index != this.fields.Count) {
                this.fields.RemoveAt(index);
            }
            return;
        }
        if (index == this.fields.Count) {
            this.fields.Add(field);
        } else {
            this.fields[index] = field;
        }
    }
    public AbstractField getField (int index)
    {
        if (index >= this.fields.Count || index < 0) {
            return new AbstractField();
        }
        return this.fields[index];
    }
    public int getFieldCount ()
    {
        return this.fields.Count;
    }
    public BubblePool<AbstractField> clone ()
    {
        List<AbstractField> fieldsCopy = new List<AbstractField>();
        for (int i = 0; i < this.fields.Count; i++) {
            fieldsCopy.Add(this.fields[i].clone());
        }
        BubblePool<AbstractField> bubblePoolCopy = new BubblePool<AbstractField>(fieldsCopy);
        bubblePoolCopy.maxStack = maxStack;
        bubblePoolCopy.penalty = penalty;
        return bubblePoolCopy;
    }

}
}
