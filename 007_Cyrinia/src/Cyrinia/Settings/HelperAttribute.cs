/*
 * Three parameterless marker attributes whose meaning comes only from where they are applied.
 */
namespace Cyrinia.Settings;

public class AllAttribute : Attribute
{
    public AllAttribute() { }
}
public class AdvancedAttribute : Attribute
{
    public AdvancedAttribute() { }
}
public class SimpleAttribute : Attribute
{
    public SimpleAttribute() { }
}
