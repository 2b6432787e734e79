/// <summary>
/// A value record holding three byte fields and an int Number.
/// </summary>
public struct CollectType
{
    public byte Tag;

    public byte PlayerIndex;

    public int Number;

    public byte Type;
}
