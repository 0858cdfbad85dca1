namespace Cyrinia.Settings.Printer;

/// <summary>The session's holder (the factory creates it; nothing reads it yet).</summary>
public interface IHolder
{
}

public sealed class Holder : IHolder
{
}
