/*
 * A fixed-capacity array stack where top indexes the last pushed item and -1 means empty.
 */
namespace dorvino.code.game.utils
{
    class DorvinoStack<T>
    {
        private int top;
        private T[] storage;

        /// <summary>
        /// Top is an index, so the item count is Top + 1.
        /// </summary>
        public int Top
        {
            get { return top;}
        }
        
        public DorvinoStack(int capacity)
        {
            storage = new T[capacity];
            top = -1;
        }

        public void Clear()
        {
            top = -1;
        }
        
        /// <summary>
        /// Capacity is set in the constructor; the array never grows.
        /// </summary>
        public void Push(T item)
        {
            storage[++top] = item;
        }

        public T Pop()
        {
            // On an empty stack this returns default(T), and top stays -1.
            var item = Peak();
            if (top >= 0)
                top--;
            return item;
        }

        public T Peak()
        {
            if (top < 0)
                return default(T);

            return storage[top];
        }

        public bool IsEmpty()
        {
            return top < 0;
        }
    }
}
