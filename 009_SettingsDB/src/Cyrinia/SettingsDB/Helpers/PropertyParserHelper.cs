/*
 * Fills a settings object's properties by reflection from raw stored values, and separately
 * range-checks numbers. SetValue picks a conversion by the property's exact type. Wrapped setting
 * types get a main value plus an optional override, and the numeric ones also get bounds and a
 * default read from the property's attributes. Plain types are assigned directly. CheckValue is
 * not called by SetValue; it returns a value when it lies within given bounds and the default
 * otherwise.
 */
using System;
using System.Drawing;
using System.Reflection;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.ValueGeneric;
using EditionPackage = Cyrinia.LM.Enums.EditionPackage;
using KinematicsType = Cyrinia.SettingsDB.Enums.KinematicsType;
using SlotType = Cyrinia.SettingsDB.Enums.SlotType;
using FiberPrintOrder = Cyrinia.SettingsDB.Enums.FiberPrintOrder;
using AnisogridRibPlacement = Cyrinia.SettingsDB.Enums.AnisogridRibPlacement;
using InfillType = Cyrinia.SettingsDB.Enums.InfillType;
using FiberInfillType = Cyrinia.SettingsDB.Enums.FiberInfillType;
using MaskType = Cyrinia.SettingsDB.Enums.MaskType;
using SupportInfillType = Cyrinia.SettingsDB.Enums.SupportInfillType;
using InterfaceSupportInfillType = Cyrinia.SettingsDB.Enums.InterfaceSupportInfillType;
using TreeSupportStyle = Cyrinia.SettingsDB.Enums.TreeSupportStyle;

namespace Cyrinia.SettingsDB.Helpers
{
    public static class PropertyParserHelper
    {
        /// <summary>
        /// Expects valueObject to already hold the stored form of the property's type: a string for
        /// text, Guid, date and colour properties, and a number for the numeric and most
        /// enum-wrapped ones. Any property type not matched below ends in the bare Exception at the
        /// end.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public static void SetValue(PropertyInfo property, object entity, object valueObject,
            object overValueObject = null)
        {
            // Database nulls arrive as DBNull. Turning them into null lets the bool and colour
            // branches see "no override" through their null checks instead of trying to convert
            // DBNull. Only the override is treated this way; valueObject is passed on as it is.
            if (overValueObject == DBNull.Value)
                overValueObject = null;

            // Each of these three is null when its attribute is absent. Only the ValueMaxMin
            // branches use them, and there an (int) or (double) unboxing of null throws, so those
            // properties need all three attributes.
            object defaultValue = property.GetCustomAttribute<DefaultAttribute>()?.Value;
            object minValue = property.GetCustomAttribute<MinValueAttribute>()?.Value;
            object maxValue = property.GetCustomAttribute<MaxValueAttribute>()?.Value;

            // Integers come back as long - cast to int unless the property holds a long value
            if (valueObject is long valueObjectLongValue)
                if (property.PropertyType != typeof(ValueMaxMin<long>))
                    valueObject = (int) valueObjectLongValue;

            // The override gets the same narrowing as the main value. A boxed long cannot be
            // unboxed by an (int) cast, so a stored 3L becomes a boxed 3 before the branches below
            // cast it.
            if (overValueObject is long overValueObjectLongValue)
                if (property.PropertyType != typeof(ValueMaxMin<long>))
                    overValueObject = (int) overValueObjectLongValue;

            // Branches test exact type equality. The bool and colour overrides are converted
            // before wrapping, while every other wrapped type passes its override through
            // unconverted. Colours are stored as HTML strings, so "#FF0000" is parsed by
            // ColorTranslator.FromHtml. EditionPackage accepts either its name or a number.
            // RepeatQuestion goes through Enum.Parse on the value's text, which takes a name or a
            // numeric string. DateTime.Parse reads the text with the current culture.
            if (property.PropertyType == typeof(ValueSimple<string>))
                property.SetValue(entity, new ValueSimple<string>((string) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueMaxMin<int>))
                property.SetValue(entity,
                    new ValueMaxMin<int>((int) valueObject, overValueObject, (int) maxValue, (int) minValue,
                        (int) defaultValue));

            else if (property.PropertyType == typeof(ValueMaxMin<double>))
                property.SetValue(entity,
                    new ValueMaxMin<double>((double) valueObject, overValueObject, (double) maxValue,
                        (double) minValue, (double) defaultValue));

            else if (property.PropertyType == typeof(ValueSimple<bool>))
                property.SetValue(entity, new ValueSimple<bool>(Convert.ToBoolean(valueObject),
                    overValueObject != null ? (object) Convert.ToBoolean(overValueObject) : null));

            else if (property.PropertyType == typeof(ValueSimple<KinematicsType>))
                property.SetValue(entity, new ValueSimple<KinematicsType>((KinematicsType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<PostprocessorType>))
                property.SetValue(entity, new ValueSimple<PostprocessorType>((PostprocessorType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<SlotType>))
                property.SetValue(entity, new ValueSimple<SlotType>((SlotType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<FiberPrintOrder>))
                property.SetValue(entity, new ValueSimple<FiberPrintOrder>((FiberPrintOrder) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<AnisogridRibPlacement>))
                property.SetValue(entity, new ValueSimple<AnisogridRibPlacement>((AnisogridRibPlacement) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<InfillType>))
                property.SetValue(entity, new ValueSimple<InfillType>((InfillType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<FiberInfillType>))
                property.SetValue(entity, new ValueSimple<FiberInfillType>((FiberInfillType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<MaskType>))
                property.SetValue(entity, new ValueSimple<MaskType>((MaskType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<Color>))
                property.SetValue(entity, new ValueSimple<Color>(ColorTranslator.FromHtml((string) valueObject),
                    overValueObject != null ? (object) ColorTranslator.FromHtml((string) overValueObject) : null));

            else if (property.PropertyType == typeof(Guid))
                property.SetValue(entity, Guid.Parse((string) valueObject));

            else if (property.PropertyType == typeof(string))
                property.SetValue(entity, (string) valueObject);

            else if (property.PropertyType == typeof(bool))
                property.SetValue(entity, Convert.ToBoolean(valueObject));

            else if (property.PropertyType == typeof(int))
                property.SetValue(entity, (int) valueObject);

            else if (property.PropertyType == typeof(double))
                property.SetValue(entity, (double) valueObject);

            else if (property.PropertyType == typeof(DateTime))
                property.SetValue(entity, DateTime.Parse((string) valueObject));

            else if (property.PropertyType == typeof(RepeatQuestion))
                property.SetValue(entity, (RepeatQuestion) Enum.Parse(typeof(RepeatQuestion), valueObject.ToString()));

            else if (property.PropertyType == typeof(EditionPackage))
                property.SetValue(entity, valueObject is string editionName
                    ? (EditionPackage) Enum.Parse(typeof(EditionPackage), editionName)
                    : (EditionPackage) Convert.ToInt32(valueObject));

            else if (property.PropertyType == typeof(ValueSimple<SupportInfillType>))
                property.SetValue(entity, new ValueSimple<SupportInfillType>((SupportInfillType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<InterfaceSupportInfillType>))
                property.SetValue(entity,
                    new ValueSimple<InterfaceSupportInfillType>((InterfaceSupportInfillType) valueObject, overValueObject));

            else if (property.PropertyType == typeof(ValueSimple<TreeSupportStyle>))
                property.SetValue(entity, new ValueSimple<TreeSupportStyle>((TreeSupportStyle) valueObject, overValueObject));

            else
                throw new Exception();
        }

        /// <summary>
        /// Returns value when it lies within minValue to maxValue inclusive, and defaultValue
        /// otherwise. The bounds must be boxed as the same type as value, or their casts throw.
        /// </summary>
        public static object CheckValue(object value, object minValue, object maxValue, object defaultValue)
        {
            if (value is int iValue)
            {
                // For example, 5 with bounds 0 and 10 returns 5. A value of 12 skips this return
                // and falls through to the default at the end.
                if (iValue >= (int) minValue && iValue <= (int) maxValue)
                    return value;
            }
            else if (value is double dValue)
            {
                // Uses the same inclusive range as the int case, written as the inverse test. With
                // a maximum of 10.0, a value of 10.0 is kept and 10.5 yields the default.
                return dValue < (double) minValue || dValue > (double) maxValue
                    ? defaultValue
                    : value;
            }
            else
            {
                // Only int and double are handled; a null, a long or any other type lands here and
                // throws.
                throw new Exception();
            }

            // Reached only by an int outside the range.
            return defaultValue;
        }
    }
}
