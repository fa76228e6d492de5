/// <summary>
/// Counting helpers: 3.AddOne() is 4, 3.RemoveOne() is 2.
/// </summary>
public static class IntExtensions
{
    public static int AddOne(this int value)
    {
        return value + 1;
    }

    public static int RemoveOne(this int value)
    {
        return value - 1;
    }
}
