/// <summary>
/// A pair, equal to another pair with equal parts, so a list of pairs can be searched with Contains.
/// </summary>
public class XY<TYPE1, TYPE2>
{
    public TYPE1 x;
    public TYPE2 y;

    public XY()
    {

    }

    public XY(TYPE1 x, TYPE2 y)
    {
        this.x = x;
        this.y = y;
    }

    public override bool Equals(object obj)
    {
        XY<TYPE1, TYPE2> other = obj as XY<TYPE1, TYPE2>;
        return other != null && Equals(x, other.x) && Equals(y, other.y);
    }

    public override int GetHashCode()
    {
        return (x == null ? 0 : x.GetHashCode()) ^ (y == null ? 0 : y.GetHashCode());
    }
}

public class XYZ<TYPE1, TYPE2, TYPE3>
{
    public TYPE1 x;
    public TYPE2 y;
    public TYPE3 z;

    public XYZ()
    {

    }

    public XYZ(TYPE1 x, TYPE2 y, TYPE3 z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
