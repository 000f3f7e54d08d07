/// <summary>
/// 近战方向，同 MelleEffect：上1 左2 下3 右4
/// </summary>
public enum VectorDirection
{
    上 = 1,
    左 = 2,
    下 = 3,
    右 = 4,
}
