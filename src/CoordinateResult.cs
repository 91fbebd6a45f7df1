/*
 * Holds a mutable result: three status flags, all false initially, and a Vector2 starting at
 * (0,0).
 */
using UnityEngine;

public class CoordinateResult {
    public bool enabled;
    public bool failed;
    public bool acquired;
    public Vector2 coordinates;

    public CoordinateResult() {
        enabled = false;
        failed = false;
        acquired = false;
        coordinates = new Vector2();

    }
}
