// Stand-in for ModMenu: the attribute that names a mod's menu entry.
namespace ModMenu;

[AttributeUsage(AttributeTargets.Method)]
public sealed class ModMenuEntryAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
