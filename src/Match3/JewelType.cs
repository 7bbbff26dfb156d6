namespace Match3
{
    /// <summary>
    /// Special piece type ids, equal to Algorithm.JEWEL_DOWN_TYPE and Algorithm.SUPER_BONUS_TYPE.
    /// </summary>
    public enum JewelType
    {
        JewelDown = 7,
        Super = 8,
    }
}
