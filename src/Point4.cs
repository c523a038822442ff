/// <summary>
/// A fixed set of four Points read and written by index 0 to 3; any other index throws
/// InvalidOperationException in both the getter and the setter. Being a struct, it is copied on
/// assignment, so writing through the indexer of a copy leaves the original unchanged.
/// </summary>
public struct Point4 {
    public Point point0;
    public Point point1;
    public Point point2;
    public Point point3;

    public Point this[int idx] {
        get {
            switch (idx) {
                case 0:
                    return point0;
                case 1:
                    return point1;
                case 2:
                    return point2;
                case 3:
                    return point3;
            }
            throw new System.InvalidOperationException("Point index out of range" + idx);
        }
        set {
            switch (idx) {
                case 0:
                    point0 = value;
                    return;
                case 1:
                    point1 = value;
                    return;
                case 2:
                    point2 = value;
                    return;
                case 3:
                    point3 = value;
                    return;
            }
            throw new System.InvalidOperationException("Point index out of range" + idx);
        }
    }
}
