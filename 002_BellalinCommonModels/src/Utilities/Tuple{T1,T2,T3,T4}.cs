namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// 4 values kept together; read them as One, Two, Three, Four.
    /// </summary>
    public class Tuple<T1, T2, T3, T4>
    {
        public Tuple(T1 one, T2 two, T3 three, T4 four)
        {
            this.One = one;
            this.Two = two;
            this.Three = three;
            this.Four = four;
        }

        public T1 One { get; set; }

        public T2 Two { get; set; }

        public T3 Three { get; set; }

        public T4 Four { get; set; }
    }
}
