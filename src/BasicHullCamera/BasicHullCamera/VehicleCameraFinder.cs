using CatsGotYourCam;
using KSA;

namespace BasicHullCamera;

/// <summary>
/// Collects cameras from the part tree.
/// </summary>
public sealed class VehicleCameraFinder
{
    public CameraModule[] GetCameras(PartTree partTree)
    {
        ArgumentNullException.ThrowIfNull(partTree);

        // Returns a new array on each call, which is empty when the tree has no cameras.
        return partTree.Modules
            .Get<CameraModule>()
            .ToArray();
    }
}
