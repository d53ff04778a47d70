/*
 * A hash set with a fixed number of buckets, each a lazily created List<T>. Add, Remove and
 * Contains search only the item's bucket, and Count changes only when Add inserts or Remove
 * deletes, since both ignore duplicates and missing items.
 */
using System.Collections;
using System.Collections.Generic;

namespace dorvino.code.game.utils
{
    public class DorvinoSet<T> : IEnumerable<T>
    {
        /// <summary>
        /// nrOfBuckets must be nonzero because GetBucket divides by it; it never changes, so
        /// buckets lengthen as items are added.
        /// </summary>
        public DorvinoSet(uint nrOfBuckets)
        {
            this.nrOfBuckets = nrOfBuckets;

            count = 0;
            buckets = new List<T>[nrOfBuckets];
        }

        public int Count { get { return count; } }

        public void Add(T item)
        {
            var bucket = GetBucket(item.GetHashCode());
            
            //Check for duplicates
            if (Contains(item, bucket))
                return;

            //lazy init of bucket entries
            if (null == buckets[bucket])
            {
                buckets[bucket] = new List<T>();
            }

            buckets[bucket].Add(item);
            count++;
        }

        public void Remove(T item)
        {
            var bucket = GetBucket(item.GetHashCode());

            if (!Contains(item, bucket))
                return;

            buckets[bucket].Remove(item);
            count--;
        }

        public bool Contains(T item)
        {
            var bucket = GetBucket(item.GetHashCode());
            return Contains(item, bucket);
        }

        private int GetBucket(int hashcode)
        {
            // The uint cast keeps negative hashes in range. Example: hash -1 becomes 4294967295,
            // which with 16 buckets lands in bucket 15.
            return (int)((uint)hashcode % nrOfBuckets);
        }

        private bool Contains(T item, int bucket)
        {
            if (null != buckets[bucket] && buckets[bucket].Contains(item))
                return true;

            return false;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Items come out in bucket order, not overall insertion order.
            foreach (var bucket in buckets)
            {
                if(null != bucket)
                {
                    foreach (var item in bucket)
                    {
                        yield return item;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        List<T>[] buckets;
        uint nrOfBuckets;
        int count;
    }
}
