namespace Match3
{
    /// <summary>
    /// Bonus of a piece. Names are stored in level files and used as prefab names.
    /// </summary>
    public enum BonusType
    {
        None = 0,
        HLine,
        VLine,
        Cross,
        Bomb,
        Bomb2,
        Super,
    }
}
