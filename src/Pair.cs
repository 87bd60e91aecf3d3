/// <summary>
/// Mutable two-field value pair; List.Contains compares it field by field.
/// </summary>
public struct Pair<T, U>
{
	public Pair(T first, U second)
	{
		First = first;
		Second = second;
	}

	public T First;
	public U Second;
};
