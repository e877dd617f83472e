namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// 2 values kept together; read them as One, Two.
    /// </summary>
    public class Tuple<T1, T2>
    {
        public Tuple(T1 one, T2 two)
        {
            this.One = one;
            this.Two = two;
        }

        public T1 One { get; set; }

        public T2 Two { get; set; }
    }
}
