/*
 * Builds the effective printer configuration from a Printer by choosing, for each setting, the
 * override value when it is non-null and the base value otherwise. All resolution happens in the
 * public constructor, and afterwards the get-only properties only return what was chosen there.
 * The settings cover travel speeds, build area, home position, heating, retraction, acceleration
 * and jerk, kinematics, postprocessor choice and the start and end G-code text. Many members are
 * virtual, so a derived type built on the protected constructor can supply its own values while
 * the rest stay at their defaults.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;
using System.Text.Json.Serialization;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.Total
{
    /// <summary>
    /// Each property is assigned only in the public constructor and has no setter, so an instance
    /// does not change after it is built.
    /// </summary>
    public class PrinterTotal
    {
        public PrinterTotal(Printer printer)
        {
            // A null printer throws NullReferenceException on this first read, so no partly filled
            // object is returned.
            Name = printer.NameOver ?? printer.Name;
            TravelSpeedXY = printer.TravelSpeedXYOver ?? printer.TravelSpeedXY;
            TravelSpeedZ = printer.TravelSpeedZOver ?? printer.TravelSpeedZ;
            AreaSizeX = printer.AreaSizeXOver ?? printer.AreaSizeX;
            AreaSizeY = printer.AreaSizeYOver ?? printer.AreaSizeY;
            AreaSizeZ = printer.AreaSizeZOver ?? printer.AreaSizeZ;
            HomeXPosition = printer.HomeXPositionOver ?? printer.HomeXPosition;
            HomeYPosition = printer.HomeYPositionOver ?? printer.HomeYPosition;
            HomeZPosition = printer.HomeZPositionOver ?? printer.HomeZPosition;
            // A false HasHeatedChamberOver is non-null and so replaces a true base value. Only a
            // null override defers to HasHeatedChamber.
            HasHeatedChamber = printer.HasHeatedChamberOver ?? printer.HasHeatedChamber;
            HeatedChamberIndex = printer.HeatedChamberIndexOver ?? printer.HeatedChamberIndex;
            ChamberHeatupSpeed = printer.ChamberHeatupSpeedOver ?? printer.ChamberHeatupSpeed;
            HasHeatedTable = printer.HasHeatedTableOver ?? printer.HasHeatedTable;
            TableHeatupSpeed = printer.TableHeatupSpeedOver ?? printer.TableHeatupSpeed;
            AdditionalRetract = printer.AdditionalRetractOver ?? printer.AdditionalRetract;
            DoUnretractBeforeToolChange = printer.DoUnretractBeforeToolChangeOver ?? printer.DoUnretractBeforeToolChange;
            ZLiftOnToolchange = printer.ZLiftOnToolchangeOver ?? printer.ZLiftOnToolchange;
            UseAccelerations = printer.UseAccelerationsOver ?? printer.UseAccelerations;
            Inset0Acceleration = printer.Inset0AccelerationOver ?? printer.Inset0Acceleration;
            RegularAcceleration = printer.RegularAccelerationOver ?? printer.RegularAcceleration;
            UseJerks = printer.UseJerksOver ?? printer.UseJerks;
            Inset0Jerk = printer.Inset0JerkOver ?? printer.Inset0Jerk;
            RegularJerk = printer.RegularJerkOver ?? printer.RegularJerk;
            // Enum overrides follow the same rule. A null KinematicsTypeOver keeps the printer's
            // KinematicsType, and any set value replaces it, including the enum's zero member.
            KinematicsType = printer.KinematicsTypeOver ?? printer.KinematicsType;
            BlocksBufferSize = printer.BlocksBufferSizeOver ?? printer.BlocksBufferSize;
            DefaultAccelerationRetract = printer.DefaultAccelerationRetractOver ?? printer.DefaultAccelerationRetract;
            DefaultAccelerationX = printer.DefaultAccelerationXOver ?? printer.DefaultAccelerationX;
            DefaultAccelerationY = printer.DefaultAccelerationYOver ?? printer.DefaultAccelerationY;
            DefaultAccelerationZ = printer.DefaultAccelerationZOver ?? printer.DefaultAccelerationZ;
            DefaultAccelerationE = printer.DefaultAccelerationEOver ?? printer.DefaultAccelerationE;
            DefaultJerkX = printer.DefaultJerkXOver ?? printer.DefaultJerkX;
            DefaultJerkY = printer.DefaultJerkYOver ?? printer.DefaultJerkY;
            DefaultJerkZ = printer.DefaultJerkZOver ?? printer.DefaultJerkZ;
            DefaultJerkE = printer.DefaultJerkEOver ?? printer.DefaultJerkE;
            PostprocessorType = printer.PostprocessorTypeOver ?? printer.PostprocessorType;
            UseRelativeExtrusionDistances = printer.UseRelativeExtrusionDistancesOver ?? printer.UseRelativeExtrusionDistances;
            // The start and end G-code are chosen as whole strings. Override text is not merged
            // with the base, so an override replaces the entire block.
            StartGCode = printer.StartGCodeOver ?? printer.StartGCode;
            EndGCode = printer.EndGCodeOver ?? printer.EndGCode;
        }

        /// <summary>
        /// For derived types only. Because nothing is assigned, non-virtual members such as
        /// AreaSizeX or KinematicsType stay at their defaults (0.0 or the enum's zero value).
        /// </summary>
        protected PrinterTotal() { }

        #region IMachine

        public string Name { get; }
        /// <summary>
        /// The constructor stores into the backing field of this get-only auto-property. A derived
        /// type that overrides the getter hides that stored value completely.
        /// </summary>
        public virtual int TravelSpeedXY { get; }
        public virtual int TravelSpeedZ { get; }
        public double AreaSizeX { get; }
        public double AreaSizeY { get; }
        public double AreaSizeZ { get; }
        public virtual double HomeXPosition { get; }
        public virtual double HomeYPosition { get; }
        public virtual double HomeZPosition { get; }
        public virtual bool HasHeatedChamber { get; }
        public virtual int HeatedChamberIndex { get; }
        public virtual double ChamberHeatupSpeed { get; }
        public virtual bool HasHeatedTable { get; }
        public virtual double TableHeatupSpeed { get; }
        public virtual double AdditionalRetract { get; }
        public bool DoUnretractBeforeToolChange { get; }
        public double ZLiftOnToolchange { get; }
        public virtual bool UseAccelerations { get; }
        public int Inset0Acceleration { get; }
        public int RegularAcceleration { get; }
        public virtual bool UseJerks { get; }
        public int Inset0Jerk { get; }
        public int RegularJerk { get; }
        public KinematicsType KinematicsType { get; }
        public int BlocksBufferSize { get; }
        public double DefaultAccelerationRetract { get; }
        public double DefaultAccelerationX { get; }
        public double DefaultAccelerationY { get; }
        public double DefaultAccelerationZ { get; }
        public double DefaultAccelerationE { get; }
        public double DefaultJerkX { get; }
        public double DefaultJerkY { get; }
        public double DefaultJerkZ { get; }
        public double DefaultJerkE { get; }
        public PostprocessorType PostprocessorType { get; }
        public virtual bool UseRelativeExtrusionDistances { get; }
        /// <summary>
        /// StartGCode and EndGCode are null when both the override and the base are null, since ??
        /// does not put an empty string in their place.
        /// </summary>
        public virtual string StartGCode { get; }
        public virtual string EndGCode { get; }
        #endregion
    }
}
