/*
 * Keeps up to MaxSize nodes in a 1-based array heap, and each node records its own slot in
 * QueueIndex, so Contains, Remove and UpdatePriority reach it without a search. Enqueue stamps the
 * priority and a rising insertion number on the node, then sifts it up. Dequeue and Remove move
 * the last node into the freed slot and sift it whichever way it belongs. Ties on priority go to
 * the smaller insertion number, so equal priorities leave in the order they were enqueued.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PriorityQueue {
    // A binary heap of at most MaxSize nodes: the lowest Priority first, equal priorities in the order they were enqueued.
    public sealed class HeapPriorityQueue<T> : IPriorityQueue<T> where T : class, IPriorityQueueNode {

        private readonly T[] nodes;
        private int count;
        private long insertions;

        public HeapPriorityQueue(int maxNodes) {
            // Slot 0 stays empty, so the parent of slot i is i/2 and its children are 2i and 2i+1;
            // maxNodes 3 gives an array of 4.
            nodes = new T[maxNodes + 1];
        }

        public int Count {get { return count; }}

        public int MaxSize {get { return nodes.Length - 1; }}

        /// <summary>
        /// On an empty queue this is null, because Clear and Remove null out the slots they free.
        /// </summary>
        public T First {get { return nodes[1]; }}

        public void Clear() {
            Array.Clear(nodes, 1, count);
            count = 0;
        }

        public bool Contains(T node) {
            // A removed node has QueueIndex 0; the last check rejects a node whose index points at
            // a slot another node now holds.
            return node.QueueIndex > 0 && node.QueueIndex <= count && nodes[node.QueueIndex] == node;
        }

        public void Enqueue(T node, double priority) {
            node.Priority = priority;
            node.InsertionIndex = insertions++;
            count++;
            Place(node, count);
            Up(node);
        }

        public T Dequeue() {
            var first = nodes[1];
            Remove(first);
            return first;
        }

        public void Remove(T node) {
            var last = nodes[count];
            nodes[count] = null;
            count--;
            // Filling the hole with the last node keeps the array dense. That node may belong
            // above or below the hole, so both sifts run, and at most one of them moves it.
            if (last != node) {
                Place(last, node.QueueIndex);
                Up(last);
                Down(last);
            }
            // Zero marks the node as out of the queue, which is what Contains tests.
            node.QueueIndex = 0;
        }

        public void UpdatePriority(T node, double priority) {
            node.Priority = priority;
            Up(node);
            Down(node);
        }

        private bool Before(T a, T b) {
            return a.Priority < b.Priority || a.Priority == b.Priority && a.InsertionIndex < b.InsertionIndex;
        }

        private void Place(T node, int index) {
            nodes[index] = node;
            node.QueueIndex = index;
        }

        private void Up(T node) {
            int index = node.QueueIndex;
            // Parents slide down into the gap instead of being swapped, and the node is written
            // once, at its final slot.
            while (index > 1 && Before(node, nodes[index / 2])) {
                Place(nodes[index / 2], index);
                index /= 2;
            }
            Place(node, index);
        }

        private void Down(T node) {
            int index = node.QueueIndex;
            for (int child = index * 2; child <= count; child = index * 2) {
                // Compare against the earlier of the two children, so the heap order holds for
                // both subtrees.
                if (child < count && Before(nodes[child + 1], nodes[child]))
                    child++;
                if (!Before(nodes[child], node))
                    break;
                Place(nodes[child], index);
                index = child;
            }
            Place(node, index);
        }

        public IEnumerator<T> GetEnumerator() {
            for (int i = 1; i <= count; i++)
                yield return nodes[i];
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
