using UnityEngine;

/// <summary>
/// Turns the drawing of one layer on or off in a camera's culling mask.
/// </summary>
public static class CameraExtensions
{
    public static void LayerCullingShow(this Camera camera, int layer)
    {
        camera.cullingMask |= 1 << layer;
    }

    public static void LayerCullingHide(this Camera camera, int layer)
    {
        camera.cullingMask &= ~(1 << layer);
    }
}
