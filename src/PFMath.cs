/// <summary>
/// Sign returns -1, 0 or 1; IsInt is true when a float has no fractional part.
/// </summary>
public static class PFMath {
    public static int Sign(int num) {
        if (num == 0) return 0;
        return (num > 0)? 1 : -1;
    }

    public static bool IsInt(float num) {
        return num == (int) num;
    }
}
