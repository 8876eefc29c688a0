namespace Quasaren.Common.Base.Fisheye
{
    /// <summary>
    /// Lens projection of a fisheye camera.
    /// </summary>
    public enum FisheyeProjection
    {
        Equidistant = 0
    }

    /// <summary>
    /// How a fisheye camera is mounted; FisheyeParameters stores it as an int.
    /// </summary>
    public enum FisheyeMount
    {
        Top = 0,
        Wall = 1,
        Side = 2
    }
}
