namespace BubbleReaper
{
/// <summary>
/// What a board or a pool needs from the fields it holds: a copy and the empty check.
/// </summary>
public interface FieldInterface<T>
{
    T clone ();
    bool isEmpty ();
}
}
