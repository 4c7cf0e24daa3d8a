/// <summary>
/// Integer helpers for grids that wrap around.
/// </summary>
public static class ObmeLorMath
{
    public static bool IsEven(int value)
    {
        return value % 2 == 0;
    }

    /// <summary>
    /// The remainder of value divided by modulus, always from 0 to modulus - 1, so indexes wrap
    /// both ways: -1 with 5 cells gives 4, and 5 gives 0.
    /// </summary>
    public static int Modulus(int value, int modulus)
    {
        int remainder = value % modulus;
        return remainder < 0 ? remainder + modulus : remainder;
    }
}
