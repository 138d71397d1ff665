// Stand-in for KSA, the game: the vessel under control, its part tree and the part modules, nothing more.
using System.Runtime.CompilerServices;

namespace KSA;

public static class Program
{
    public static Vehicle? ControlledVehicle { get; set; }
}

public class Vehicle
{
    public PartTree Parts { get; } = new();
}

public class PartTree
{
    public List<Part> List { get; } = [];

    public ModuleList Modules => new(List.SelectMany(part => part.Modules.All));
}

public class Part
{
    public required string Id { get; init; }
    public required string DisplayName { get; init; }
    public ModuleList Modules { get; } = new([]);
}

public class PartTemplate
{
    public List<ModuleBase.TemplateDataBase> Components { get; } = [];
}

public class PartInstance;

public class Mod;

public class ModuleList(IEnumerable<ModuleBase> modules)
{
    public List<ModuleBase> All { get; } = [.. modules];

    public IEnumerable<T> Get<T>() => All.OfType<T>();

    public bool HasAny<T>() => Get<T>().Any();

    // The game builds a part's modules from its template here; the mod patches it with a Harmony postfix.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CreateModules(Part part, PartTemplate template, PartInstance instance, Part? parent)
    {
    }
}

public abstract class ModuleBase
{
    private static int _lastInstanceId;

    public Part Parent { get; set; } = null!;
    public int InstanceId { get; } = Interlocked.Increment(ref _lastInstanceId);

    public void AddNewTo(Part part) => part.Modules.All.Add(this);

    public abstract class TemplateDataBase
    {
        public virtual void OnDataLoad(Mod mod)
        {
        }
    }
}
