/*
 * Hooks the mod into the game's lifecycle. Once all mods are loaded, it applies this assembly's
 * Harmony patches and builds one CameraController. The mod menu draws three buttons that drive
 * that controller. Each frame hands the controller the controlled vehicle's part tree. Unload
 * disposes the controller and clears both static fields.
 */
using Brutal.ImGuiApi;
using CatsGotYourCam;
using HarmonyLib;
using ModMenu;
using StarMap.API;

namespace BasicHullCamera;

[StarMapMod]
public class BasicHullCameraEntryPoint
{
    private static Harmony? _harmony;
    private static CameraController? _controller;

    [StarMapAllModsLoaded]
    public static void OnFullyLoaded()
    {
        // A second all-mods-loaded call returns here, so patches are not applied twice and no
        // second controller is created.
        if (_controller is not null)
        {
            return;
        }

        _harmony = new Harmony("drarera.basichullcamera");
        _harmony.PatchAll(typeof(ModuleListCreateModulesPatch).Assembly);

        var cameraFinder = new VehicleCameraFinder();
        _controller = new CameraController(cameraFinder, CatsGotYourCamApi.CameraService);
    }

    [ModMenuEntry("BasicHullCamera")]
    public static void DrawMenus()
    {
        if (_controller is null)
        {
            ImGui.Text("Camera controller not initialized.");
            return;
        }

        if (ImGui.Button("Next Camera"))
        {
            _controller.SelectNextCamera();
        }

        if (ImGui.Button("Previous Camera"))
        {
            _controller.SelectPreviousCamera();
        }

        if (ImGui.Button("Exit Camera"))
        {
            _controller.ExitCamera();
        }
    }

    [StarMapAfterOnFrame]
    public static void OnFrame(double currentPlayerTime, double dtPlayer)
    {
        if (_controller is null)
        {
            return;
        }

        var vessel = KSA.Program.ControlledVehicle;
        if (vessel is null)
        {
            // With no controlled vehicle, passing null drops the camera list, and any active
            // camera is exited when the previous tree was not null.
            _controller.SetVehicle(null);
            return;
        }

        _controller.SetVehicle(vessel.Parts);
    }

    [StarMapUnload]
    public static void OnUnload()
    {
        _controller?.Dispose();
        _controller = null;
        _harmony = null;
    }
}
