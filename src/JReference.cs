/// <summary>
/// 常用代码
/// </summary>
public static class JReference
{
    /// <summary>
    /// The codes MapGrid.NearDirection gives for the four sides of a grid (the diagonals are 2, 4,
    /// 6 and 8 between them).
    /// </summary>
    public static class Direction
    {
        public const byte up = 1;
        public const byte left = 3;
        public const byte under = 5;
        public const byte right = 7;
    }
}
