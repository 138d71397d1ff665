// The host: plays StarMap (loader), KSA (game) and ModMenu (menu) for BasicHullCamera, driven by typed lines.
using System.Xml.Serialization;
using BasicHullCamera;
using Brutal.ImGuiApi;
using CatsGotYourCam;
using KSA;

BasicHullCameraEntryPoint.OnFullyLoaded();

// Camera parts share one template read from the shipped file and mended by OnDataLoad, as the game
// would do.
var cameraTemplate = new PartTemplate();
using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "BasicCamera.xml")))
{
    var data = (CameraTemplateData)new XmlSerializer(typeof(CameraTemplateData)).Deserialize(file)!;
    data.OnDataLoad(new Mod());
    cameraTemplate.Components.Add(data);
}

// The null third slot lets the host show what happens with no controlled vessel.
Vehicle?[] vessels = [Build("Hull", "Camera A", "Camera B"), Build("Camera C"), null];
var controlled = 0;
KSA.Program.ControlledVehicle = vessels[controlled];

var time = 0.0;
string? line;
while ((line = Console.ReadLine()) is not null && line != "quit")
{
    if (line == "switch")
    {
        // Each "switch" cycles 0, 1, 2, 0.
        controlled = (controlled + 1) % vessels.Length;
        KSA.Program.ControlledVehicle = vessels[controlled];
    }
    else if (line == "detach" && KSA.Program.ControlledVehicle?.Parts.List is { Count: > 0 } parts)
    {
        // On the first vessel this removes Camera B, the last part added.
        parts.RemoveAt(parts.Count - 1);
    }

    // The frame runs before the menu so vessel changes are seen first; time advances by 0.02 for
    // each line.
    BasicHullCameraEntryPoint.OnFrame(time += 0.02, 0.02);
    // The typed line is also the pressed button's label, so typing "Next Camera" presses that
    // button.
    ImGui.Pressed = line;
    BasicHullCameraEntryPoint.DrawMenus();
    ImGui.Pressed = null;

    var source = CatsGotYourCamApi.CameraService.InView;
    Console.WriteLine(source is null
        ? "view: game camera"
        : $"view: {source.Id} ({source.Module.DisplayName}, {source.Module.FieldOfView} degrees)");
}

BasicHullCameraEntryPoint.OnUnload();

// A vessel whose parts are built as the game builds them, so that the mod's patch adds the cameras.
Vehicle Build(params string[] names)
{
    var vessel = new Vehicle();
    foreach (var name in names)
    {
        var isCamera = name.StartsWith("Camera");
        var part = new Part { Id = isCamera ? "CamerasMod.BasicCamera" : name, DisplayName = name };
        // Each part gets the previously added part as its parent, giving a chain.
        ModuleList.CreateModules(part, isCamera ? cameraTemplate : new PartTemplate(), new PartInstance(), vessel.Parts.List.LastOrDefault());
        vessel.Parts.List.Add(part);
    }

    return vessel;
}
