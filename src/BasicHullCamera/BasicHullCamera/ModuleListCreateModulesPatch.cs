/*
 * Harmony postfix on ModuleList.CreateModules that gives each part with id CamerasMod.BasicCamera
 * one CameraModule. The module takes its field of view from the template's Camera component, or 60
 * degrees when there is none. It sits at the part origin, looking along local X with Z up.
 */
using Brutal.Numerics;
using CatsGotYourCam;
using HarmonyLib;
using KSA;

namespace BasicHullCamera;

[HarmonyPatch(typeof(ModuleList))]
[HarmonyPatch(nameof(ModuleList.CreateModules))]
public static class ModuleListCreateModulesPatch
{
    [HarmonyPostfix]
    public static void Postfix(Part part, PartTemplate template, PartInstance instance, Part parent)
    {
        AddCameraModule(part, template);
    }

    private static void AddCameraModule(Part part, PartTemplate template)
    {
        if (part.Id != "CamerasMod.BasicCamera")
        {
            return;
        }

        // Skips parts that already carry a camera module, so a part never ends up with two.
        if (part.Modules.HasAny<CameraModule>())
        {
            return;
        }

        var data = GetCameraTemplateData(template);

        var camera = new CameraModule
        {
            Parent = part,
            FieldOfView = data?.FieldOfView.Degrees ?? 60.0,
            DisplayName = part.DisplayName,
            LocalOffset = double3.Zero,
            LocalForward = double3.UnitX,
            LocalUp = double3.UnitZ
        };

        camera.AddNewTo(part);
    }

    private static CameraTemplateData? GetCameraTemplateData(PartTemplate template)
    {
        foreach (var component in template.Components)
        {
            if (component is CameraTemplateData data)
            {
                return data;
            }
        }

        return null;
    }
}
