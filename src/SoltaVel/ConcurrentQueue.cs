/*
 * A first-in, first-out queue where Enqueue and TryDequeue take the same lock, so threads can add
 * and remove items concurrently. When the queue is empty, TryDequeue returns false and gives back
 * default(T) instead of throwing.
 */
using System.Collections.Generic;

namespace SoltaVel
{
   public class ConcurrentQueue<T>
   {
      private readonly object queueLock = new object();
      private readonly Queue<T> queue = new Queue<T>();

      public void Enqueue(T item)
      {
         lock (queueLock)
         {
            queue.Enqueue(item);
         }
      }

      public bool TryDequeue(out T result)
      {
         lock (queueLock)
         {
            if (queue.Count == 0)
            {
               result = default(T);
               return false;
            }

            result = queue.Dequeue();
            return true;
         }
      }
   }
}
