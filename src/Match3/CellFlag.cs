using System;

namespace Match3
{
    /// <summary>
    /// Tile states of a cell, one bit each. The numbers are stored in level files and the names
    /// are tile prefab names, so existing values must never change.
    /// </summary>
    [Flags]
    public enum CellFlag
    {
        None = 0,
        Blank = 1,
        Block = 1 << 1,
        SpecialBlank = 1 << 2,
        Box = 1 << 3,
        Box2 = 1 << 4,
        Wood = 1 << 5,
        Stone = 1 << 6,
        Freeze = 1 << 7,
        Freeze2 = 1 << 8,
        Backing = 1 << 9,
        Backing2 = 1 << 10,
        Bailer = 1 << 11,
        Bee = 1 << 12,
        Brick = 1 << 13,
        Brick2 = 1 << 14,
        NoDamage = 1 << 15,
        Snake = 1 << 16,
    }
}
