// Stand-in for Brutal, the game's framework: ImGui on the console, and the vector type.
namespace Brutal.ImGuiApi
{
    public static class ImGui
    {
        // The label of the button that the host presses in this frame.
        public static string? Pressed { get; set; }

        public static void Text(string text) => Console.WriteLine(text);

        public static bool Button(string label) => label == Pressed;
    }
}

namespace Brutal.Numerics
{
    public readonly record struct double3(double X, double Y, double Z)
    {
        public static double3 Zero => new(0, 0, 0);
        public static double3 UnitX => new(1, 0, 0);
        public static double3 UnitZ => new(0, 0, 1);
    }
}
