namespace Match3
{
    /// <summary>
    /// Piece sub types used as type ids; Down equals Algorithm.JEWEL_DOWN_TYPE.
    /// </summary>
    public enum SubType
    {
        Down = 7,
    }
}
