/*
 * Wraps an int array in a serializable class with one public field.
 */
using System;

[System.Serializable]
public class ArrayIndexes
{
    public int[] indexes;
}
