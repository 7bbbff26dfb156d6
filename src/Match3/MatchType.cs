namespace Match3
{
    /// <summary>
    /// How a matched piece is removed: a plain match, a bonus hit, or collected into a new bonus.
    /// </summary>
    public enum MatchType
    {
        Normal,
        Bonus,
        Colect,
    }
}
