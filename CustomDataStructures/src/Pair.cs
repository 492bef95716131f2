namespace CustomDataStructures
{
    /// <summary>
    /// Two values kept together, e.g. a term and its distance in a search queue.
    /// </summary>
    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            this.First = first;
            this.Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }
}
