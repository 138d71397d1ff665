/*
 * Drives the camera mod's entry point against the stubbed game: parts are built through
 * ModuleList.CreateModules, a vessel is made the controlled one and one frame is run, then menu
 * buttons are pressed by label and the camera service's view is checked. The entry point,
 * KSA.Program and the camera service are static and shared, so each test starts by unloading and
 * reloading the mod. Pressing Next, Previous or Exit Camera is expected to change which source is
 * in view. Reading camera XML checks that bad values are mended on load.
 */
using System.Xml.Serialization;
using Brutal.ImGuiApi;
using Brutal.Numerics;
using CatsGotYourCam;
using KSA;
using Xunit;

namespace BasicHullCamera.Tests;

// The state is static (entry point, Harmony, KSA.Program, camera service): one class, so that no two tests run at once.
public class JobTests
{
    /// <summary>
    /// Only parts with this id are expected to gain a CameraModule; a part named "Hull" gets none.
    /// </summary>
    private const string Camera = "CamerasMod.BasicCamera";
    private static readonly ICameraService Service = CatsGotYourCamApi.CameraService;

    /// <summary>
    /// xUnit builds a new instance for each test, so this unload-then-load runs before every test
    /// and drops any camera left in view by an earlier one.
    /// </summary>
    public JobTests()
    {
        BasicHullCameraEntryPoint.OnUnload();
        BasicHullCameraEntryPoint.OnFullyLoaded();
    }

    /// <summary>
    /// The stub's CreateModules adds nothing itself, so any module on the part comes from the
    /// loaded mod.
    /// </summary>
    private static Part MakePart(string id, PartTemplate? template = null)
    {
        var part = new Part { Id = id, DisplayName = id + " name" };
        ModuleList.CreateModules(part, template ?? new PartTemplate(), new PartInstance(), null);
        return part;
    }

    /// <summary>
    /// One frame runs before returning so the entry point has seen the new vessel before any button
    /// press; the live list is returned so a test can remove parts.
    /// </summary>
    private static List<Part> Control(params string[] ids)
    {
        var vessel = new Vehicle();
        vessel.Parts.List.AddRange(ids.Select(id => MakePart(id)));
        KSA.Program.ControlledVehicle = vessel;
        BasicHullCameraEntryPoint.OnFrame(0, 0.02);
        return vessel.Parts.List;
    }

    /// <summary>
    /// Single throws on zero or several camera modules, so this also checks there is exactly one
    /// per part.
    /// </summary>
    private static CameraModule CameraOf(Part part) => part.Modules.Get<CameraModule>().Single();

    // One menu frame with that button pressed; returns what the menu wrote.
    private static string Press(string label)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        ImGui.Pressed = label;
        BasicHullCameraEntryPoint.DrawMenus();
        ImGui.Pressed = null;
        Console.SetOut(console);
        return output.ToString().Trim();
    }

    private static CameraTemplateData Read(string xml)
    {
        var data = (CameraTemplateData)new XmlSerializer(typeof(CameraTemplateData)).Deserialize(new StringReader(xml))!;
        // Called as the game would after loading, which is where out-of-range values are mended.
        data.OnDataLoad(new Mod());
        return data;
    }

    [Fact]
    public void LoadPatchesThePartsAndASecondLoadKeepsTheController()
    {
        var parts = Control(Camera, Camera);
        Press("Next Camera");
        BasicHullCameraEntryPoint.OnFullyLoaded();
        // After the reload the second press moves on to the second camera rather than starting
        // over, so the position survived the reload.
        Press("Next Camera");
        Assert.Same(CameraOf(parts[1]), Service.InView?.Module);
    }

    [Fact]
    public void OnlyCameraPartsGetOneCameraModule()
    {
        var template = new PartTemplate();
        template.Components.Add(Read("<Camera><FieldOfView Degrees=\"75\" /></Camera>"));
        var part = MakePart(Camera, template);
        // Building the same part a second time must not add a second module; Single below fails if
        // it does.
        ModuleList.CreateModules(part, template, new PartInstance(), null);

        var camera = CameraOf(part);
        Assert.Equal((75.0, "CamerasMod.BasicCamera name"), (camera.FieldOfView, camera.DisplayName));
        Assert.Equal((double3.Zero, double3.UnitX, double3.UnitZ), (camera.LocalOffset, camera.LocalForward, camera.LocalUp));
        // With no camera data in the template the field of view falls back to 60 degrees.
        Assert.Equal(60.0, CameraOf(MakePart(Camera)).FieldOfView);
        Assert.Empty(MakePart("Hull").Modules.All);
    }

    [Fact]
    public void ShippedPartDataIsRead()
    {
        // BasicCamera.xml has to be copied next to the test assembly.
        var data = Read(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "BasicCamera.xml")));
        Assert.Equal((60F, 0.05F, 100_000F), (data.FieldOfView.Degrees, data.NearClip.Meters, data.FarClip.Meters));
    }

    [Theory]
    [InlineData("<FieldOfView Degrees=\"NaN\" />", 60F, 0.05F, 100_000F)]
    [InlineData("<FieldOfView Degrees=\"500\" />", 179F, 0.05F, 100_000F)]
    [InlineData("<NearClip M=\"0.0001\" /><FarClip M=\"0.001\" />", 60F, 0.05F, 100_000F)]
    [InlineData("<NearClip M=\"20\" /><FarClip M=\"10\" />", 60F, 20F, 1_000F)]
    public void OnDataLoadMendsBadValues(string elements, float degrees, float near, float far)
    {
        // Worked cases: NaN degrees gives 60, 500 gives 179, near 0.0001 with far 0.001 both fall
        // back to 0.05 and 100000, and near 20 with far 10 gives far 1000.
        var data = Read($"<Camera>{elements}</Camera>");
        Assert.Equal((degrees, near, far), (data.FieldOfView.Degrees, data.NearClip.Meters, data.FarClip.Meters));
    }

    [Fact]
    public void FollowsTheControlledVesselAndReleasesWhatLeavesIt()
    {
        Control(Camera);
        Press("Next Camera");
        // Switching to a new vessel drops the view, even though it has cameras.
        Control(Camera, Camera);
        Assert.Null(Service.InView);

        Press("Next Camera");
        KSA.Program.ControlledVehicle = null;
        BasicHullCameraEntryPoint.OnFrame(0, 0.02);
        Assert.Null(Service.InView);

        var parts = Control(Camera, Camera);
        Press("Next Camera");
        // Removing the part whose camera is in view must release it on the next frame.
        parts.RemoveAt(0);
        BasicHullCameraEntryPoint.OnFrame(0, 0.02);
        Assert.Null(Service.InView);
    }

    [Fact]
    public void MenuWrapsAroundTheVesselsCameras()
    {
        var parts = Control(Camera, Camera);
        // Select is lazy, so the presses only happen, in order, while Assert.Equal enumerates
        // views.
        var views = new[] { "Next Camera", "Next Camera", "Next Camera", "Previous Camera", "Previous Camera" }
            .Select(label =>
            {
                Press(label);
                return Service.InView?.Id;
            });
        // A source id is built from the part id and the camera module's InstanceId.
        var ids = parts.Select(part => $"drarera.camerasmod.{Camera}.{CameraOf(part).InstanceId}").ToArray();
        // Next from the game camera starts at the first camera, wraps from the last to the first,
        // and Previous wraps the other way.
        Assert.Equal([ids[0], ids[1], ids[0], ids[1], ids[0]], views);
    }

    [Fact]
    public void WithNoCamerasTheMenuGivesTheViewBack()
    {
        Control("Hull");
        Press("Next Camera");
        Press("Previous Camera");
        Assert.Null(Service.InView);
    }

    [Fact]
    public void TheCameraInViewComesToFrontAndIsPushedAgainWhenDisplaced()
    {
        Control(Camera);
        Press("Next Camera");
        var pushed = Service.InView;
        Press("Next Camera");
        Assert.Same(pushed, Service.InView);

        // A default CameraRequest asks for Keep when displaced, so the other mod's session stays
        // on the stack.
        var other = Service.Push(CameraSources.FromPartModule(new CameraModule(), "other.mod"), new CameraRequest());
        Press("Next Camera");
        other.Release();
        // Equal rather than Same, because CameraSource is a record: a new source with the same
        // module and id also passes.
        Assert.Equal(pushed, Service.InView);
    }

    [Fact]
    public void ExitGivesTheViewBack()
    {
        Control(Camera);
        Press("Next Camera");
        Press("Exit Camera");
        Assert.Null(Service.InView);
    }

    [Fact]
    public void UnloadReleasesTheCameraAndTheMenuWaitsForTheNextLoad()
    {
        Control(Camera);
        Press("Next Camera");
        BasicHullCameraEntryPoint.OnUnload();
        Assert.Null(Service.InView);
        // After unload the menu only prints this message.
        Assert.Equal("Camera controller not initialized.", Press("Next Camera"));

        BasicHullCameraEntryPoint.OnFullyLoaded();
        // Once reloaded the press prints nothing.
        Assert.Equal("", Press("Next Camera"));
    }
}
