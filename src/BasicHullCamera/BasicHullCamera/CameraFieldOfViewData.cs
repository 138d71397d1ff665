/*
 * Holds camera settings read from XML attributes and repairs bad values. A non-finite field of
 * view becomes 60 and is then clamped to 1–179 degrees. A distance that is not finite or is below
 * its minimum is reset to the given default.
 */
using System.Xml.Serialization;

namespace BasicHullCamera;

public sealed class CameraFieldOfViewData
{
    [XmlAttribute("Degrees")]
    public float Degrees { get; set; } = 60F;

    public void Validate()
    {
        if (!float.IsFinite(Degrees))
        {
            Degrees = 60F;
        }

        Degrees = Math.Clamp(Degrees, 1F, 179F);
    }
}

public sealed class CameraDistanceData
{
    [XmlAttribute("M")]
    public float Meters { get; set; }

    public void Validate(float defaultValue, float minimum)
    {
        if (!float.IsFinite(Meters) || Meters < minimum)
        {
            Meters = defaultValue;
        }
    }
}
