/*
 * XML template data for the Camera component. After loading, it restores missing elements to
 * defaults, validates each value and keeps the far clip beyond the near clip.
 */
using System.Xml.Serialization;
using KSA;

namespace BasicHullCamera;

[XmlType("Camera")]
public sealed class CameraTemplateData : ModuleBase.TemplateDataBase
{
    [XmlElement("FieldOfView")]
    public CameraFieldOfViewData FieldOfView { get; set; } = new();

    [XmlElement("NearClip")]
    public CameraDistanceData NearClip { get; set; } = new()
    {
        Meters = 0.05F
    };

    [XmlElement("FarClip")]
    public CameraDistanceData FarClip { get; set; } = new()
    {
        Meters = 100_000F
    };

    public override void OnDataLoad(Mod mod)
    {
        FieldOfView ??= new CameraFieldOfViewData();

        NearClip ??= new CameraDistanceData
        {
            Meters = 0.05F
        };

        FarClip ??= new CameraDistanceData
        {
            Meters = 100_000F
        };

        FieldOfView.Validate();
        NearClip.Validate(0.05F, 0.001F);
        FarClip.Validate(100_000F, 0.01F);

        if (FarClip.Meters <= NearClip.Meters)
        {
            // For example, near 2 m and far 1.5 m gives far = max(1000, 3) = 1000 m.
            FarClip.Meters = Math.Max(1_000F, NearClip.Meters + 1F);
        }
    }
}
