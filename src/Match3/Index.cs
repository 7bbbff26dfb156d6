namespace Match3
{
    /// <summary>
    /// A cell position on the board: i is the column, j the row (falling is ++j).
    /// Equality compares values; == stays a reference check so null checks keep working.
    /// </summary>
    public class Index
    {
        public int i;
        public int j;

        public Index Clone()
        {
            return new Index { i = i, j = j };
        }

        public void CopyFrom(Index other)
        {
            i = other.i;
            j = other.j;
        }

        /// <summary>
        /// Writes this position moved by (di, dj) into dst and returns dst.
        /// </summary>
        public Index CopyTo(Index dst, int di, int dj)
        {
            dst.i = i + di;
            dst.j = j + dj;
            return dst;
        }

        public Index Set(int i, int j)
        {
            this.i = i;
            this.j = j;
            return this;
        }

        public void Offset(Index offset)
        {
            i += offset.i;
            j += offset.j;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Index;
            return other != null && other.i == i && other.j == j;
        }

        public override int GetHashCode()
        {
            return i * 397 ^ j;
        }
    }
}
