using Cyrinia.Aura.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace Cyrinia.Aura.Models.DTO.Settings {
    public partial record ProfileDTO {
        /// <summary>~ Начиная с какого слоя замедляться при превышении минимального времени для слоя ~</summary>
        public int? MinLayerTimeForSlowingOver { get; init; }

        /// <summary>~ Соотношение отрезаемого макс возможного куска внутри до начала отрезания ~</summary>
        public double TrimGapRatio { get; init; }
        /// <summary>
        /// Each setting in this record is a pair: a non-null base value and a nullable "Over"
        /// companion. Null in the companion stays distinct from 0.0, which the plain double cannot
        /// express. Record equality compares both members, so two profiles that differ only in an
        /// Over value are not equal.
        /// </summary>
        public double? TrimGapRatioOver { get; init; }

        /// <summary>
        /// Raw G-code text, kept as is. Null and an empty string are separate states here; nothing
        /// in this record normalises one to the other.
        /// </summary>
        public string? StartGcode { get; init; }
        public string? StartGcodeOver { get; init; } // Вставляемый в начало START G-code

        public string? EndGCode { get; init; }
        public string? EndGCodeOver { get; init; } // Вставляемый в конец слоя END LAYER G-code

        /// <summary>
        /// The initializer makes Description non-null when it is not set, even though the type
        /// allows null. DescriptionOver gets no initializer, so it starts as null.
        /// </summary>
        public string? Description { get; init; } = "";
        public string? DescriptionOver { get; init; }

        /// <summary>~ Генерировать ли outer insets для overhangs ~</summary>
        public bool GenerateOverhangInsets { get; init; }
        /// <summary>
        /// A bool? has three states. False is a real value that differs from null, so a "false"
        /// companion must not be read as "not set".
        /// </summary>
        public bool? GenerateOverhangInsetsOver { get; init; }

        /// <summary>~ Доп. множитель потока для внешнего инсета отверстий с волокном ~</summary>
        public double OverhangInsetPFlowMultiplier { get; init; }
        public double? OverhangInsetPFlowMultiplierOver { get; init; }

        /// <summary>~ Скорость печати для projection perim (overhang insets) ~</summary>
        public int OverhangInsetPSpeed { get; init; }
        public int? OverhangInsetPSpeedOver { get; init; }

        /// <summary>~ Генерировать ли overhang infill в fiber insets ~</summary>
        public bool GenerateOverhangInfill { get; init; }
        public bool? GenerateOverhangInfillOver { get; init; }

        /// <summary>~ Температура сдвига для infill оверхангов. 0-нет ~</summary>
        public int OverhangInfillTemperatureShift { get; init; }
        /// <summary>
        /// Per the summary, 0 means no shift. A companion holding 0 is still a set value, and it
        /// differs from null.
        /// </summary>
        public int? OverhangInfillTemperatureShiftOver { get; init; }

        /// <summary>~ Множитель потока для оверхангов infill ~</summary>
        public double OverhangInfillPExtrusionMult { get; init; }
        public double? OverhangInfillPExtrusionMultOver { get; init; }

        /// <summary>~ Скорость для overhang infill ~</summary>
        public int OverhangInfillPSpeed { get; init; }
        public int? OverhangInfillPSpeedOver { get; init; }

        /// <summary>~ Скорость вентилятора для overhang infill ~</summary>
        public int OverhangInfillPFanSpeed { get; init; }
        public int? OverhangInfillPFanSpeedOver { get; init; }

        /// <summary>~ Переопределить ли скорость вентилятора ~</summary>
        public bool OverhangInfillPOverrideFanSpeed { get; init; }
        public bool? OverhangInfillPOverrideFanSpeedOver { get; init; }

        /// <summary>~ Множитель экструзии для Х инсетов в месте врезанного волокна ~</summary>
        public double InsetXPExtrusionMultP { get; init; }
        public double? InsetXPExtrusionMultPOver { get; init; }

        /// <summary>~ Множитель EW для Х инсетов в месте врезанного волокна ~</summary>
        public double InsetXPEWCoeff { get; init; }
        public double? InsetXPEWCoeffOver { get; init; }

        /// <summary>~ Количество периметров для Х инсетов в месте врезанного волокна ~</summary>
        public int InsetXPCount { get; init; }
        public int? InsetXPCountOver { get; init; }

        /// <summary>~ Скорость для Х инсетов в месте врезанного волокна ~</summary>
        public int InsetXPSpeed { get; init; }
        public int? InsetXPSpeedOver { get; init; }

        /// <summary>~ Выполнять Z хоп в rapid после среза волокна ~</summary>
        public bool FiberDoZHopAfterCut { get; init; }
        public bool? FiberDoZHopAfterCutOver { get; init; }

        /// <summary>~ Сначала волокно, потом перим? ~</summary>
        public FiberPrintOrder FiberPrintOrder { get; init; }
        /// <summary>
        /// The base starts at the enum's zero value because it has no initializer. The companion
        /// starts as null.
        /// </summary>
        public FiberPrintOrder? FiberPrintOrderOver { get; init; }

        /// <summary>~ Макс. скорость в начале ~</summary>
        public int FiberStartMaxSpeed { get; init; }
        /// <summary>
        /// The Start, Normal and Finish phases each have a max, a min and a min limit speed. These
        /// are plain init properties, so any ordering between them, such as min &lt;= max, has to
        /// be checked by the code that reads them.
        /// </summary>
        public int? FiberStartMaxSpeedOver { get; init; }

        /// <summary>~ Мин. скорость в начале ~</summary>
        public int FiberStartMinSpeed { get; init; }
        public int? FiberStartMinSpeedOver { get; init; }

        /// <summary>~ Мин лимит скорости в начале ~</summary>
        public int FiberStartMinLimitSpeed { get; init; }
        public int? FiberStartMinLimitSpeedOver { get; init; }

        /// <summary>~ Макс. скорость основная ~</summary>
        public int FiberNormalMaxSpeed { get; init; }
        public int? FiberNormalMaxSpeedOver { get; init; }

        /// <summary>~ Мин. скорость основная ~</summary>
        public int FiberNormalMinSpeed { get; init; }
        public int? FiberNormalMinSpeedOver { get; init; }

        /// <summary>~ Мин лимит скорости основная ~</summary>
        public int FiberNormalMinLimitSpeed { get; init; }
        public int? FiberNormalMinLimitSpeedOver { get; init; }

        /// <summary>~ Макс. скорость в конце ~</summary>
        public int FiberFinishMaxSpeed { get; init; }
        public int? FiberFinishMaxSpeedOver { get; init; }

        /// <summary>~ Мин. скорость в конце ~</summary>
        public int FiberFinishMinSpeed { get; init; }
        public int? FiberFinishMinSpeedOver { get; init; }

        /// <summary>~ Мин лимит скорости в конце ~</summary>
        public int FiberFinishMinLimitSpeed { get; init; }
        public int? FiberFinishMinLimitSpeedOver { get; init; }

        /// <summary>~ Переопределить скорость транзита КОРРЕКТИРОВКИ волокна ~</summary>
        public bool OverrideCorrectionSegmentSpeed { get; init; }
        public bool? OverrideCorrectionSegmentSpeedOver { get; init; }

        /// <summary>~ Скорость транзита КОРРЕКТИРОВКИ волокна ~</summary>
        public double CorrectionMoveSpeed { get; init; }
        public double? CorrectionMoveSpeedOver { get; init; }

        /// <summary>~ Скорость подачи волокна при перемещении КОРРЕКТИРОВКИ волокна ~</summary>
        public double CorrectionMoveFiberFeedrate { get; init; }
        public double? CorrectionMoveFiberFeedrateOver { get; init; }

        /// <summary>~ Минимальный радиус волокон ~</summary>
        public double FiberMinRadius { get; init; }
        public double? FiberMinRadiusOver { get; init; }

        /// <summary>~ Максимальная длина дуги. Если больше то будет заменено на N отрезков. Нужно для плавной скорости ~</summary>
        public double FiberMaxArcSegmentLength { get; init; }
        /// <summary>
        /// Per the summary, an arc longer than this limit is replaced by N segments. For example, a
        /// 10 mm arc with a 2.5 mm limit gives N = 4 if the arc is split evenly.
        /// </summary>
        public double? FiberMaxArcSegmentLengthOver { get; init; }

        /// <summary>~ Длина в мм старта ~</summary>
        public double FiberStartLength { get; init; }
        public double? FiberStartLengthOver { get; init; }

        /// <summary>~ Длина в мм замедления ~</summary>
        public double FiberSlowLength { get; init; }
        public double? FiberSlowLengthOver { get; init; }

        /// <summary>~ Длина окраин fiberStart и fiberFinish с ослаблением и натяжением ~</summary>
        public double FiberTensionLength { get; init; }
        public double? FiberTensionLengthOver { get; init; }

        /// <summary>~ Скорость подачи волокна при натяжении - ослаблении ~</summary>
        public double FiberTensionFeedrate { get; init; }
        public double? FiberTensionFeedrateOver { get; init; }

        /// <summary>~ Доля волокна не перекрываемая перимом в окраинах ~</summary>
        public double FiberTensionReleaseFraction { get; init; }
        /// <summary>
        /// Per the summary this is a share of the fiber, so it reads as a fraction rather than a
        /// length in mm.
        /// </summary>
        public double? FiberTensionReleaseFractionOver { get; init; }

        /// <summary>~ Множитель экструзии для периметра, чтобы вдавить волокно ~</summary>
        public double FiberAfterCutExtrusionMultP { get; init; }
        public double? FiberAfterCutExtrusionMultPOver { get; init; }

        /// <summary>~ Генерировать ли volume fiber infill (COAX) ~</summary>
        public bool GenerateFiberInfill { get; init; }
        public bool? GenerateFiberInfillOver { get; init; }

        /// <summary>~ Тип fiber infill ~</summary>
        public FiberInfillType InfillFType { get; init; }
        public FiberInfillType? InfillFTypeOver { get; init; }

        /// <summary>~ Плотность fiber infill [%] ~</summary>
        public int InfillFRhombicFillDensity { get; init; } = 100;
        /// <summary>
        /// The base defaults to 100, so a profile built without this value means full density. The
        /// companion stays null.
        /// </summary>
        public int? InfillFRhombicFillDensityOver { get; init; }

        /// <summary>~ Угол первых ромбических ребер ~</summary>
        public int InfillFRhombicFirstRibAngle { get; init; }
        public int? InfillFRhombicFirstRibAngleOver { get; init; }

        /// <summary>~ Угол вторых ромбических ребер ~</summary>
        public int InfillFRhombicSecondRibAngle { get; init; }
        public int? InfillFRhombicSecondRibAngleOver { get; init; }

        /// <summary>~ Плотность заполнения сетки fiber infill [%] ~</summary>
        public int InfillFAnisogridFillDensity { get; init; }
        public int? InfillFAnisogridFillDensityOver { get; init; }

        /// <summary>~ Угол канавок клеток сетки ~</summary>
        public int InfillFAnisogridFillAngle { get; init; }
        public int? InfillFAnisogridFillAngleOver { get; init; }

        /// <summary>~ Угол ребер сетки ~</summary>
        public int InfillFAnisogridRibsAngle { get; init; }
        public int? InfillFAnisogridRibsAngleOver { get; init; }

        /// <summary>~ Плотность заполнения fiber infill [%] ~</summary>
        public int InfillFIsogridFillDensity { get; init; }
        public int? InfillFIsogridFillDensityOver { get; init; }

        /// <summary>~ Угол первой сетки ~</summary>
        public int InfillFIsogridFillAngle { get; init; }
        public int? InfillFIsogridFillAngleOver { get; init; }

        /// <summary>~ Плотность заполнения сетки fiber infill [%] ~</summary>
        public int InfillFTetragridFillDensity { get; init; }
        public int? InfillFTetragridFillDensityOver { get; init; }

        /// <summary>~ Угол канавки сетки ~</summary>
        public int InfillFTetragridFillAngle { get; init; }
        public int? InfillFTetragridFillAngleOver { get; init; }

        /// <summary>~ Угол оси сетки ~</summary>
        public int InfillFTetragridRibsAngle { get; init; }
        public int? InfillFTetragridRibsAngleOver { get; init; }

        /// <summary>~ Угол рёбер сетки ~</summary>
        public int InfillFTetragridSideAngle { get; init; }
        public int? InfillFTetragridSideAngleOver { get; init; }

        /// <summary>~ Углы концентрических паттернов для solid infill через запятую ~</summary>
        public string? InfillFSolidAngleList { get; init; }
        /// <summary>
        /// The angle list is kept as comma-separated text. This record neither parses nor validates
        /// it, so an empty or malformed string passes through unchanged.
        /// </summary>
        public string? InfillFSolidAngleListOver { get; init; }

        /// <summary>~ Размещения ребер в слоях ~</summary>
        public AnisogridRibPlacement InfillFAnisogridRibPlacement { get; init; } = AnisogridRibPlacement.IcospiralA;
        /// <summary>
        /// The base defaults to IcospiralA rather than to the enum's zero value. Changing this
        /// initializer changes every profile that never sets the field.
        /// </summary>
        public AnisogridRibPlacement? InfillFAnisogridRibPlacementOver { get; init; }

        /// <summary>~ Генерировать ли transitional periphery fiber infill (COAX) ~</summary>
        public bool GenerateFiberPerimeters { get; init; }
        public bool? GenerateFiberPerimetersOver { get; init; }

        /// <summary>~ Количество внешних контуров в transition ~</summary>
        public int InsetFOuterCount { get; init; }
        public int? InsetFOuterCountOver { get; init; }

        /// <summary>~ Количество внутренних контуров в transition ~</summary>
        public int InsetFInnerCount { get; init; }
        public int? InsetFInnerCountOver { get; init; }

        /// <summary>~ Количество внешних контуров в transition ~</summary>
        public int InsetXPOuterWithFiberCount { get; init; }
        public int? InsetXPOuterWithFiberCountOver { get; init; }

        /// <summary>~ Количество внутренних контуров в transition ~</summary>
        public int InsetXPInnerWithFiberCount { get; init; }
        public int? InsetXPInnerWithFiberCountOver { get; init; }

        /// <summary>~ Внешний периметр волокна-фибры ~</summary>
        public double InsetXFEW { get; init; }
        public double? InsetXFEWOver { get; init; }

        /// <summary>~ Процент экструзии (относительно 0-1) ~</summary>
        public double InsetXFExtrusionFPercent { get; init; }
    }
}
