/*
 * Implements a binary min-heap over IComparable items stored in a List, used by Algorithms as its
 * priority queue: AddItem sifts a new item up from the end, and ExtractMinimum removes the root
 * and sifts down.
 */
using System.Collections.Generic;

namespace Graphs
{
    public class Heap<T> where T : System.IComparable
    {
        private List<T> items;

        public Heap()
        {
            this.items = new List<T>();
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        private int GetParent(int index)
        {
            // The index arithmetic treats the list as 1-based internally: index 4 has parent 5/2-1
            // = 1, and index 1 has children 3 and 4.
            return (index + 1) / 2 - 1;
        }

        private int GetLeftChild(int index)
        {
            return (index + 1) * 2 - 1;
        }

        private int GetRightChild(int index)
        {
            return (index + 1) * 2;
        }

        private void PushUp(int index)
        {
            // If we reached the root
            if (index == 0) return;
            
            int parent = GetParent(index);
            // Only a strictly smaller item moves up, so equal items keep their places and ties
            // have no guaranteed order.
            if(items[index].CompareTo(items[parent]) < 0)
            {
                Collections.Swap(items, index, parent);
                PushUp(parent);
            }
        }

        private void PushDown(int index)
        {
            int leftChild = GetLeftChild(index);
            int rightChild = GetRightChild(index);

            int anchor = index;
            if (leftChild < items.Count)
            {
                if (items[leftChild].CompareTo(items[anchor]) < 0)
                    anchor = leftChild;
            }

            if (rightChild < items.Count)
            {
                if (items[rightChild].CompareTo(items[anchor]) < 0)
                    anchor = rightChild;
            }

            if(anchor != index)
            {
                Collections.Swap(items, index, anchor);
                PushDown(anchor);
            }
        }

        public void AddItem(T item)
        {
            items.Add(item);

            PushUp(items.Count - 1);
        }

        public T ExtractMinimum()
        {
            // Requires a non-empty heap, because items[0] throws on an empty list.
            T minimum = items[0];

            Collections.Swap(items, 0, items.Count - 1);            
            items.RemoveAt(items.Count - 1);

            // Sifting is skipped when the last item was just removed.
            if (items.Count > 0)
            {
                PushDown(0);
            }

            return minimum;
        }
    }
}
