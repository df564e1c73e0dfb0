/*
 * Contracts for a priority queue whose nodes carry their own priority, insertion counter and
 * position in the queue's storage.
 */
namespace PriorityQueue {
    public interface IPriorityQueueNode {

        double Priority {get;set;}
        long InsertionIndex {get;set;}
        int  QueueIndex {get;set;}
    }

    /// <summary>
    /// T is restricted to node types, and every queue can also be enumerated.
    /// </summary>
    public interface IPriorityQueue<T> :  System.Collections.Generic.IEnumerable<T> where T : IPriorityQueueNode {

        void Remove(T node);
        void UpdatePriority(T node, double priority);
        void Enqueue(T node, double priority);
        T Dequeue();

        T First {get;}

        int Count {get;}
        int MaxSize {get;}
        void Clear();
        bool Contains(T node);
    }   
}
