using System;

namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут используемый для параметров, которые не могут быть заполнены из.
/// </summary>
public class CantBeFilledFromAttribute : Attribute
{
}
