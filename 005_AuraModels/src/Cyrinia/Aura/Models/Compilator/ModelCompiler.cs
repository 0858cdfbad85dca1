namespace Cyrinia.Aura.Models.Compilator;

public static class ModelCompiler
{
    /// <summary>Последняя версия модели настроек (версия базы настроек Aura).</summary>
    public const int Version = 14;
}
