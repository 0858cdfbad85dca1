using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Cyrinia.SettingsDB.Properties;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Cyrinia.SettingsDB.ValueGeneric {
  /// <summary>
  ///   Параметр настроек программы, позволяющий задать глобальное и индивидуальное значение
  /// </summary>
  /// <typeparam name="T">Тип параметра</typeparam>
  public abstract class Value<T> : IValue, ICloneable, INotifyPropertyChanged, IValueDB {
    private bool              isEnabled;
    private T                 baseValue;
    private object            overrideValue;
    private PropertyChangedEventHandler _propertyChanged;

    /// <summary>
    /// Метод, который должны переопределить все наследники, для возможности клонировать класс
    /// </summary>
    public abstract object Clone();


    /// <summary>
    /// Включен ли данный параметр
    /// </summary>
    [JsonIgnore]
    public bool IsEnabled {
      get { return isEnabled; }
      set { isEnabled = value; }
    }

    /// <summary>
    ///  Базовое значение параметра
    /// </summary>
    [JsonIgnore]
    public T BaseValue {
      get { return baseValue; }
      protected set {
        baseValue = value;
      }
    }
    
    /// <summary>
    ///  Базовое значение параметра в виде объекта
    /// </summary>
    [JsonIgnore]
    public object BaseValueObject {
      get {
        return BaseValue;
      }
    }
    
    /// <summary>
    /// Уникальное значение параметра либо null, если для параметра не задано уникальное значение
    /// </summary>
    [JsonIgnore]
    public object OverrideValue {
      get {
        return overrideValue;
      }
      protected set {
        if (overrideValue == value) {
          return;
        }
        overrideValue = value;
        OnPropertyChanged("HasOverride");
        OnPropertyChanged("IsOverrideValue");
      }
    }

    /// <summary>
    /// Фактическое значение параметра
    /// </summary>
    public T Total {
      get {
        if (OverrideValue != null && IsEnabled) {
          return (T) OverrideValue;
        }
        return BaseValue;
      }
      set {
        OverrideValue = BaseValue.Equals(value) ? null : (object) value;
        OnPropertyChanged("Total");
      }
    }

    /// <summary>
    /// Есть ли уникальное значение
    /// </summary>
    [JsonIgnore]
    public bool HasOverride {
      get {
        return OverrideValue != null;
      }
    }

    /// <summary>
    /// Есть ли уникальное значение и оно включено
    /// </summary>
    [JsonIgnore]
    public bool IsOverrideValue {
      get {
        return OverrideValue != null && IsEnabled;
      }
    }


    /// <summary>
    /// Устанавливает общее значение
    /// </summary>
    /// <param name="newValue">Новое значение</param>
    public void SetTotalValue(IValueDB newValue) {
      Total = ((Value<T>) newValue).Total;
    }

    /// <summary>
    /// Устанавливает базовое значение
    /// </summary>
    /// <param name="newValue">Новое значение</param>
    public void SetBaseValue(IValueDB newValue) {
      BaseValue = ((Value<T>) newValue).BaseValue;
    }

    /// <summary>
    /// Сбрасывает значение в значение по умолчанию
    /// </summary>
    public void ResetToBase() {
      Total = BaseValue;
    }

    /// <summary>
    /// Сбрасывает уникальное значение без публикации события
    /// </summary>
    public void SilentResetToBase() {
      OverrideValue = null;
    }

    /// <summary>
    /// Фиксирует изменения в значении
    /// </summary>
    public void FixChanges() {
      if (OverrideValue != null) {
        BaseValue = (T) OverrideValue;
        OverrideValue = null;
      }
    }

    #region INotifyPropertyChanged

    /// <summary>
    /// Происходит при изменении общего значения или индивидуального
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged {
      add {
        PropertyChangedEventHandler handler1;
        PropertyChangedEventHandler handler2 = this._propertyChanged;
        do {
          handler1 = handler2;
          PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler) Delegate.Combine(handler1, value);
          handler2 = Interlocked.CompareExchange(ref this._propertyChanged, handler3, handler1);
        } while (handler2 != handler1);
      }
      remove {
        PropertyChangedEventHandler handler1;
        PropertyChangedEventHandler handler2 = this._propertyChanged;
        do {
          handler1 = handler2;
          PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler) Delegate.Remove(handler1, value);
          handler2 = Interlocked.CompareExchange(ref this._propertyChanged, handler3, handler1);
        } while (handler2 != handler1);
      }
    }

    [NotifyPropertyChangedInvocator]
    private void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      PropertyChangedEventHandler handler = this._propertyChanged;
      if (handler == null) {
        return;
      }
      handler(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion


    public override bool Equals(object obj) {
      if (obj == null) {
        return false;
      }
      if (ReferenceEquals(this, obj)) {
        return true;
      }
      if (obj.GetType() != GetType()) {
        return false;
      }
      Value<T> other = (Value<T>) obj;
      return BaseValue.Equals(other.BaseValue) && Equals(OverrideValue, other.OverrideValue);
    }
  }
}
