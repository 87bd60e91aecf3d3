using System.Collections.Generic;

/// <summary>
/// Min-heap: the element that CompareTo ranks smallest sits at index 0. The parent of index i is
/// i/2, and its children are 2i and 2i+1.
/// </summary>
public class BinaryHeap<T> where T: System.IComparable<T>
{

	private List<T> m_Elements = new List<T>(); 
	
	public BinaryHeap()
	{
	}

	public void Clear()
	{
		m_Elements.Clear();
	}
	
	public int Count
	{
		get {
			return m_Elements.Count;
		}
	}

	// Insert an element into the heap. 
	public void Push(T item) 
	{
		m_Elements.Add(item);
		SiftUp(m_Elements.Count - 1);
	}

	// Get the minimum element from the heap. 
	public T Peek() {
		return m_Elements[0];
	}

	// Remove and return the minimum element from the heap. 
	public T Pop() {
		// Throws ArgumentOutOfRangeException on an empty heap. The last element moves to the root
		// before being removed, then sifts down.
		T toReturn = m_Elements[0];
		m_Elements[0] = m_Elements[m_Elements.Count-1];
		m_Elements.RemoveAt(m_Elements.Count-1);
		SiftDown(0);
		return toReturn;
	}

	// Get the index of a particular element in the heap. 
	public int IndexOf(T item) {
		return m_Elements.IndexOf(item);
	}

	// Fixup the heap by sifting an element up the heap.
	public void SiftUp(int index) {
		while(index != 0) {
			if(m_Elements[index].CompareTo(m_Elements[index/2]) < 0) {
				T temp = m_Elements[index];
				m_Elements[index] = m_Elements[index/2];
				m_Elements[index/2] = temp;
				index = index/2;
			} else {
				break;
			}
		}
	}

	// Fixup the heap by sifting an element down the heap.
	public void SiftDown(int indexSwap) {
		int index;
		
		while(true) {
			index = indexSwap;
			
			// if there are two children
			if (2 * index + 1 <= m_Elements.Count - 1) {

				if (m_Elements[index * 2].CompareTo(m_Elements[index]) < 0) {
					indexSwap = index * 2;
				}
				
				// The right child is compared against the smaller of the parent and the left
				// child, so the swap takes the smallest of the three.
				if (m_Elements[index * 2 + 1].CompareTo(m_Elements[indexSwap]) < 0) {
					indexSwap = index * 2 + 1;
				}
				
				// if there is a left child
			} else if (2 * index <= m_Elements.Count - 1) {
				
				if (m_Elements[index * 2].CompareTo(m_Elements[index]) < 0) {
					indexSwap = index * 2;
				}
			}

			if (index == indexSwap)
				break;
			
			T tmp = m_Elements[index];
			m_Elements[index] = m_Elements[indexSwap];
			m_Elements[indexSwap] = tmp;
		}
	}
}
