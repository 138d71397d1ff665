/*
 * Tracks the camera modules on the current vehicle, a selected index into that list, and at most
 * one CatsGotYourCam session tied to the selected camera. SetVehicle runs every frame: a different
 * part tree exits the camera, and every call rescans the cameras while keeping the selection on
 * the same module if it still exists. Next and previous move the index cyclically and either push
 * a new session or bring the existing live one to the front. ReleaseSession clears the session and
 * its camera together.
 */
using CatsGotYourCam;
using KSA;

namespace BasicHullCamera;

/// <summary>
/// Owns the currently selected camera and the CatsGotYourCam session.
/// The ModMenu UI calls the public methods; internal state remains private.
/// </summary>
public sealed class CameraController : IDisposable
{
    private readonly VehicleCameraFinder _cameraFinder;
    private readonly ICameraService _cameraService;

    private PartTree? _partTree;
    private CameraModule[] _cameras = [];
    /// <summary>
    /// -1 means nothing is selected; GetSelectedCamera treats any out-of-range index the same way.
    /// </summary>
    private int _selectedCameraIndex = -1;

    private CameraModule? _sessionCamera;
    private ICameraSession? _session;

    private bool _disposed;

    public CameraController(VehicleCameraFinder cameraFinder, ICameraService cameraService)
    {
        _cameraFinder = cameraFinder ?? throw new ArgumentNullException(nameof(cameraFinder));
        _cameraService = cameraService ?? throw new ArgumentNullException(nameof(cameraService));
    }

    public void SetVehicle(PartTree? partTree)
    {
        ThrowIfDisposed();

        // The comparison is by reference, so the same tree passed every frame keeps the session.
        if (!ReferenceEquals(_partTree, partTree))
        {
            ExitCamera();
            _partTree = partTree;
        }

        RefreshCameras();
    }

    public void RefreshCameras()
    {
        ThrowIfDisposed();

        // The camera is read before the array is replaced so it can be found again by identity.
        // For example, if camera B sat at index 1 and a part before it disappears, IndexOf finds B
        // at 0.
        var previousCamera = GetSelectedCamera();
        _cameras = _partTree is null ? [] : _cameraFinder.GetCameras(_partTree);

        if (previousCamera is null)
        {
            _selectedCameraIndex = -1;
            return;
        }

        _selectedCameraIndex = Array.IndexOf(_cameras, previousCamera);
        if (_selectedCameraIndex < 0)
        {
            // The previously selected camera was removed/deleted: drop it and its session.
            ReleaseSession();
        }
    }

    public void SelectNextCamera()
    {
        ThrowIfDisposed();

        if (_cameras.Length == 0)
        {
            ExitCamera();
            return;
        }

        // Wraps around: with 3 cameras, index 2 goes to 0, and from -1 it starts at 0.
        _selectedCameraIndex = (_selectedCameraIndex + 1) % _cameras.Length;
        ActivateSelectedCamera();
    }

    public void SelectPreviousCamera()
    {
        ThrowIfDisposed();

        if (_cameras.Length == 0)
        {
            ExitCamera();
            return;
        }

        // From no selection (-1) or the first camera, this wraps to the last one.
        _selectedCameraIndex = _selectedCameraIndex <= 0
            ? _cameras.Length - 1
            : _selectedCameraIndex - 1;

        ActivateSelectedCamera();
    }

    public void ExitCamera()
    {
        _selectedCameraIndex = -1;
        ReleaseSession();
    }

    private CameraModule? GetSelectedCamera()
    {
        if (_selectedCameraIndex < 0 || _selectedCameraIndex >= _cameras.Length)
        {
            return null;
        }

        return _cameras[_selectedCameraIndex];
    }

    private void ActivateSelectedCamera()
    {
        var camera = GetSelectedCamera();
        if (camera is null)
        {
            ExitCamera();
            return;
        }

        // Reselecting the camera that owns a session which is not yet released reuses that session
        // instead of pushing another.
        if (
            ReferenceEquals(_sessionCamera, camera)
            && _session is not null
            && _session.State != CameraSessionState.Released
        )
        {
            _session.TryBringToFront();
            return;
        }

        ReleaseSession();

        var source = CameraSources.FromPartModule(camera, GetSourceId(camera));

        _session = _cameraService.Push(
            source,
            new CameraRequest
            {
                WhenDisplaced = CameraDisplacementBehavior.Release,
                ReleaseOnSceneChange = true,
            }
        );

        _sessionCamera = camera;
    }

    private void ReleaseSession()
    {
        _session?.Release();
        _session = null;
        _sessionCamera = null;
    }

    private static string GetSourceId(CameraModule camera)
    {
        return $"drarera.camerasmod.{camera.Parent.Id}.{camera.InstanceId}";
    }

    private void ThrowIfDisposed()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        ExitCamera();

        _cameras = [];
        _partTree = null;
        _disposed = true;
    }
}
