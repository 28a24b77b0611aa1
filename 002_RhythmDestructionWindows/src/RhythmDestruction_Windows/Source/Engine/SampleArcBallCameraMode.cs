namespace RhythmDestruction_Windows.Source.Engine
{
    /// <summary>
    /// Free rotates on every axis, while RollConstrained keeps the Z roll fixed.
    /// </summary>
    public enum SampleArcBallCameraMode // Enumeration for camera mode
    {
        Free,               // Free camera mode
        RollConstrained     // Z roll constrained camera mode
    };
}
