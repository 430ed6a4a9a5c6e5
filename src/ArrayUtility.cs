using UnityEngine;

static class ArrayUtility
{
    /// <summary>
    /// The numbers 0 to count - 1, in order.
    /// </summary>
    public static int[] Range(int count)
    {
        var array = new int[count];
        for (var i = 0; i < count; ++i)
        {
            array[i] = i;
        }
        return array;
    }

    /// <summary>
    /// Shuffles the array in place, every order equally likely.
    /// </summary>
    public static void ShuffleArray<T>(this T[] array)
    {
        for (var i = array.Length - 1; i > 0; --i)
        {
            var j = Random.Range(0, i + 1);
            var tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }

    /// <summary>
    /// One element at random.
    /// </summary>
    public static T Sample<T>(this T[] array)
    {
        return array[Random.Range(0, array.Length)];
    }
}
