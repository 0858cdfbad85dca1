using System;
using System.Text;

namespace Cyrinia.Aura.Engine.PostProcessor.Time
{
    public class BufferQueue<T>
    {
        #region Enviroment variables

        public static class PrivateNames
        {
            public static string _buffer => descrambler.Convert(33603);
        }

        public virtual int TailIndex { get; protected set; }
        public virtual int HeadIndex { get; protected set; }
        public virtual int Size { get; private set; }
        public virtual int Count { get; protected set; }
        protected virtual T[] _buffer { get; set; }
        #endregion


        protected BufferQueue() {}
        #region Constructors and Destructors
        public BufferQueue(int size)
        {
            this.Size = size;

            this._buffer = new T[this.Size];
        }
        #endregion


        #region Methods
        /// <summary>
        /// Clear this instance.
        /// </summary>
        public void Clear()
        {
            // Only the indices and count reset. Old items stay in _buffer, and Peek can still
            // return them.
            this.TailIndex = this.HeadIndex = this.Count = 0;
        }


        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsEmpty
        {
            get
            {
                return this.Count == 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is full.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is full; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsFull
        {
            get
            {
                return this.Count >= this.Size;
            }
        }

        /// <summary>
        /// Gets the tail.
        /// </summary>
        public T Tail
        {
            get
            {
                 // This is the oldest item's slot. It is read even on an empty queue and returns
                 // whatever the slot still holds.
                 return _buffer[this.TailIndex];
            }
        }

        /// <summary>
        /// Gets the head.
        /// </summary>
        public T Head
        {
            get
            {
                // HeadIndex is the slot the next Enqueue writes, so this is not the newest item.
                // When the queue is full it equals Tail.
                return _buffer[this.HeadIndex];
            }
        }

        /// <summary>
        /// Dequeues the item at the tail.
        /// </summary>
        /// <returns>the dequeued item, or the default value if the queue is empty.</returns>
        public T Dequeue()
        {
            if (this.IsEmpty)
            {
                return default(T);
            }

            int itemIndex = this.TailIndex;

            this.TailIndex++;

            this.Count--;

            // Wraps to the start, so with Size 3 and TailIndex 2 the next tail is 0.
            if (this.TailIndex >= this.Size)
            {
                this.TailIndex = 0;
            }

            return this._buffer[itemIndex];
        }

        public bool Enqueue(T item)
        {
            // A full queue refuses the item rather than overwriting the oldest.
            if (this.IsFull)
            {
                return false;
            }

            this._buffer[this.HeadIndex] = item;

            this.HeadIndex++;
            this.Count++;

            if (this.HeadIndex >= this.Size)
            {
                this.HeadIndex = 0;
            }

            return true;
        }

        #endregion
        /// <summary>
        /// Peek the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public T Peek(int index)
        {
            // Index is a raw buffer slot, not an offset from Tail. Outside 0..Size-1 it throws.
            return this._buffer[index];
        }

    }


}
