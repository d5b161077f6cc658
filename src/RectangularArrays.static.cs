/// <summary>
/// Builds jagged arrays shaped like rectangular ones by allocating the outer array and then a
/// separate row array of the same length for each slot. Each method follows the same rules: a
/// negative first size yields null, a negative inner size leaves the rows null, and a size of zero
/// gives empty arrays. New elements hold their type's default value.
/// </summary>
public static class RectangularArrays
{
    public static int[][] ReturnRectangularIntArray(int Size1, int Size2)
    {
        int[][] array;
        if (Size1 > -1)
        {
            array = new int[Size1][];
            // For example, sizes 3 and -1 give an array of three null rows instead of throwing.
            if (Size2 > -1)
            {
                for (int i = 0; i < Size1; i++)
                    array[i] = new int[Size2];
            }
        }
        else
        {
            // Returning null here avoids the exception that allocating with a negative length
            // would throw.
            array = null;
        }
        return array;
    }
    public static int[][][] ReturnRectangularIntArray(int Size1, int Size2, int Size3)
    {
        int[][][] array;
        if (Size1 > -1)
        {
            array = new int[Size1][][];
            if (Size2 > -1)
            {
                for (int i = 0; i < Size1; i++)
                {
                    array[i] = new int[Size2][];
                    // A negative third size still allocates every middle array, so sizes 2, 2, -1
                    // give two arrays that each hold two null entries.
                    if (Size3 > -1)
                    {
                        for (int j = 0; j < Size2; j++)
                            array[i][j] = new int[Size3];
                    }
                }
            }
        }
        else
        {
            array = null;
        }
        return array;
    }
    public static long[][] ReturnRectangularLongArray(int Size1, int Size2)
    {
        long[][] array;
        if (Size1 > -1)
        {
            array = new long[Size1][];
            if (Size2 > -1)
            {
                for (int i = 0; i < Size1; i++)
                    array[i] = new long[Size2];
            }
        }
        else
        {
            array = null;
        }
        return array;
    }
    public static string[][] ReturnRectangularStringArray(int Size1, int Size2)
    {
        string[][] array;
        if (Size1 > -1)
        {
            array = new string[Size1][];
            if (Size2 > -1)
            {
                // Rows start out holding null strings, not empty ones.
                for (int i = 0; i < Size1; i++)
                    array[i] = new string[Size2];
            }
        }
        else
        {
            array = null;
        }
        return array;
    }
    public static byte[][] ReturnRectangularSbyteArray(int Size1, int Size2)
    {
        byte[][] array;
        if (Size1 > -1)
        {
            array = new byte[Size1][];
            if (Size2 > -1)
            {
                for (int i = 0; i < Size1; i++)
                    array[i] = new byte[Size2];
            }
        }
        else
        {
            array = null;
        }
        return array;
    }
}
