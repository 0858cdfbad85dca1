/*
 * Holds one process-wide Unity container in a static field that every caller shares.
 */
using System.Diagnostics.CodeAnalysis;
using Unity;

namespace Cyrinia.Aura.Engine.Util;

[ExcludeFromCodeCoverage]
public static class UnityCore
{
    public static IUnityContainer Container = new UnityContainer();
}
