// Stand-in for CatsGotYourCam, the mod that lends the game camera to other mods: a stack of camera sessions.
using Brutal.Numerics;
using KSA;

namespace CatsGotYourCam;

public class CameraModule : ModuleBase
{
    public double FieldOfView { get; set; }
    public string DisplayName { get; set; } = "";
    public double3 LocalOffset { get; set; }
    public double3 LocalForward { get; set; }
    public double3 LocalUp { get; set; }
}

public sealed record CameraSource(CameraModule Module, string Id);

public static class CameraSources
{
    public static CameraSource FromPartModule(CameraModule module, string id) => new(module, id);
}

public enum CameraDisplacementBehavior { Keep, Release }

public enum CameraSessionState { Active, Released }

public sealed class CameraRequest
{
    public CameraDisplacementBehavior WhenDisplaced { get; init; }
    public bool ReleaseOnSceneChange { get; init; }
}

public interface ICameraSession
{
    CameraSessionState State { get; }
    bool TryBringToFront();
    void Release();
}

public interface ICameraService
{
    // The source in view, or null for the game camera.
    CameraSource? InView { get; }
    ICameraSession Push(CameraSource source, CameraRequest request);
}

public static class CatsGotYourCamApi
{
    public static ICameraService CameraService { get; } = new SessionStack();

    private sealed class SessionStack : ICameraService
    {
        private readonly List<Session> _sessions = [];

        public CameraSource? InView => _sessions.LastOrDefault()?.Source;

        public ICameraSession Push(CameraSource source, CameraRequest request)
        {
            if (_sessions.LastOrDefault() is { Request.WhenDisplaced: CameraDisplacementBehavior.Release } displaced)
            {
                displaced.Release();
            }

            var session = new Session(this, source, request);
            _sessions.Add(session);
            return session;
        }

        private sealed class Session(SessionStack stack, CameraSource source, CameraRequest request) : ICameraSession
        {
            public CameraSource Source => source;
            public CameraRequest Request => request;
            public CameraSessionState State { get; private set; }

            public bool TryBringToFront()
            {
                if (State == CameraSessionState.Released)
                {
                    return false;
                }

                stack._sessions.Remove(this);
                stack._sessions.Add(this);
                return true;
            }

            public void Release()
            {
                State = CameraSessionState.Released;
                stack._sessions.Remove(this);
            }
        }
    }
}
