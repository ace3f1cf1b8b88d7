/*
 * Steps through every index tuple of an array like an odometer: AdvanceIndex raises the first
 * dimension still below its upper bound, zeroes all earlier ones, and returns false when none can
 * rise.
 */
using System;

internal sealed class ArrayIndexIterator
{
	public int[] indices;
	private int[] _rankMax;
	public ArrayIndexIterator(Array array)
	{
		_rankMax = new int[array.Rank];
		for (int i = 0; i < array.Rank; i++)
		{
			_rankMax[i] = array.GetLength(i) - 1;
		}

		indices = new int[array.Rank];
	}

	public bool AdvanceIndex()
	{
		for (int i = 0; i < indices.Length; i++)
		{
			if (indices[i] < _rankMax[i])
			{
				indices[i]++;
				for (int j = 0; j < i; j++)
				{
					indices[j] = 0;
				}
				return true;
			}
		}
		return false;
	}
}
