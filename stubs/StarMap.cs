// Stand-in for StarMap, the mod loader: the attributes that mark a mod's entry points.
namespace StarMap.API;

[AttributeUsage(AttributeTargets.Class)]
public sealed class StarMapModAttribute : Attribute;

[AttributeUsage(AttributeTargets.Method)]
public sealed class StarMapAllModsLoadedAttribute : Attribute;

[AttributeUsage(AttributeTargets.Method)]
public sealed class StarMapAfterOnFrameAttribute : Attribute;

[AttributeUsage(AttributeTargets.Method)]
public sealed class StarMapUnloadAttribute : Attribute;
