/// <summary>
/// An object that SimpleIndex numbers: the index is -1 until it is added, and saves refer to the
/// object by it.
/// </summary>
public interface SimpleIndexable
{
	int GetIndex();
	void SetIndex(int i);
}
