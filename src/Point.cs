/*
 * Grid coordinates with a line-of-sight test over the static nodes grid, which must be assigned
 * before any test and must cover every tile the line visits. Coordinates are tile corners.
 * IsLineOfSight walks the segment one column or row at a time along its longer axis. At each step
 * it checks the tile the segment passes through, plus a second tile when the segment crosses a row
 * boundary inside the column. Any blocked tile ends the walk with false.
 */
using UnityEngine;

public struct Point {
    public Point(int x, int y) {
        this.x = x;
        this.y = y;
    }

    public int x;
    public int y;

    public static Node[,] nodes;

    public bool IsLineOfSight(Point end) {
        int dx = end.x - x;
        int dy = end.y - y;

        bool lineOfSight = true;

        // Ties where |dx| equals |dy| take the row-walking branch; a zero-length line returns true
        // because that loop never runs.
        if (Mathf.Abs(dx) > Mathf.Abs(dy)) {
            int xStep = PFMath.Sign(dx);

            float floatY = y;
            for (int lineX = x + xStep; lineX != end.x + xStep; lineX += xStep) {
                float lineY = (float)y + ((float)dy * (lineX - x)) / (float)dx;

                // Stepping right tests the tile to the left of column line lineX, and stepping
                // left tests the tile to its right. From (0, 0) to (4, 1) the tiles tested are x =
                // 0, 1, 2, 3, all in row 0.
                int testX = (xStep > 0) ? lineX - xStep : lineX; // If on the corner of two tiles...

                int testY = (int)Mathf.Min(lineY, floatY);
                if (nodes[testX, testY].isBlocked) {
                    lineOfSight = false;
                    break;
                }

                if ((int) floatY != (int) lineY && !PFMath.IsInt(floatY) && !PFMath.IsInt(lineY)) {
                    testY = (int)Mathf.Max(lineY, floatY);
                    if (nodes[testX, testY].isBlocked) {
                        lineOfSight = false;
                        break;
                    }
                }

                floatY = lineY;

            }
        } else {
            int yStep = PFMath.Sign(dy);

            float floatX = x;
            for (int lineY = y + yStep; lineY != end.y + yStep; lineY += yStep) {
                float lineX = (float)x + ((float)dx * (lineY - y)) / (float)dy;

                int testY = (yStep > 0) ? lineY - yStep : lineY; // If on the corner of two tiles...

                int testX = (int)Mathf.Min(lineX, floatX);
                if (nodes[testX, testY].isBlocked) {
                    lineOfSight = false;
                    break;
                }

                if ((int) floatX != (int) lineX && !PFMath.IsInt(floatX) && !PFMath.IsInt(lineX)) {
                    testX = (int)Mathf.Max(lineX, floatX);
                    if (nodes[testX, testY].isBlocked) {
                        lineOfSight = false;
                        break;
                    }
                }

                floatX = lineX;
            }
        }

        return lineOfSight;
    }
}
