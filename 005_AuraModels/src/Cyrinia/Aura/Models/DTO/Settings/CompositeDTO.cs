using Cyrinia.Aura.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Cyrinia.Aura.Models.Limits;
using Cyrinia.Aura.Models.DTO.Project;
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Entities.Project;
using System.Collections.Immutable;
using Cyrinia.Aura.Models.Compilator;

namespace Cyrinia.Aura.Models.DTO.Settings;

/// <summary>
/// Данные полимерной нити и режима печати для определённого печатающего оборудования и расходника.
/// </summary>
/// 
/// Используется как для стандартного шаблона режима печати, так и для шаблонов, созданных пользователями.
/// Для пользовательских шаблонов могут быть заданы аддитивные изменения параметров по значениям Over.
public record CompositeDTO(
    Guid Id,
    Guid? CompanyId,
    Guid? UserId,
    Guid? ProjectId,
    Edition Edition,
    string Name,
    string NameOver,
    string FiberName,
    string FiberNameOver,
    string FiberType,
    string FiberTypeOver,
    string FiberManufacturer,
    string FiberManufacturerOver,
    string PlasticName,
    string PlasticNameOver,
    string PlasticType,
    string PlasticTypeOver,
    string PlasticManufacturer,
    string PlasticManufacturerOver,
    string Color,
    string ColorOver,
    double FiberDiameter,
    double? FiberDiameterOver,
    double PlasticDiameter,
    double? PlasticDiameterOver,
    double ExtrusionMultiplierP,
    double? ExtrusionMultiplierPOver,
    int TemperaturePrint,
    int? TemperaturePrintOver,
    bool EnablePreheat,
    bool? EnablePreheatOver,
    int TemperaturePreheat,
    int? TemperaturePreheatOver,
    int BedTemperature,
    int? BedTemperatureOver,
    int ChamberTemperature,
    int? ChamberTemperatureOver,
    int TemperatureWait,
    int? TemperatureWaitOver,
    double FirstLayersHeight,
    double? FirstLayersHeightOver,
    int TemperatureOnFLs,
    int? TemperatureOnFLsOver,
    int BedTemperatureOnFLs,
    int? BedTemperatureOnFLsOver,
    bool EnablePrintCooling,
    bool? EnablePrintCoolingOver,
    int RegularFanSpeed,
    int? RegularFanSpeedOver,
    double FirstLayersFanHeight,
    double? FirstLayersFanHeightOver,
    int FirstLayersFanSpeed,
    int? FirstLayersFanSpeedOver,
    double RetractionLengthOnTravel,
    double? RetractionLengthOnTravelOver,
    double RetractionLengthOnToolChange,
    double? RetractionLengthOnToolChangeOver,
    int ExtrusionSpeedP,
    int? ExtrusionSpeedPOver,
    double ExtraLengthP,
    double? ExtraLengthPOver,
    double ExtraLengthPOnToolChange,
    double? ExtraLengthPOnToolChangeOver,
    int RetractionSpeed,
    int? RetractionSpeedOver,
    int ExtrusionSpeedF,
    int? ExtrusionSpeedFOver,
    double ZHopF,
    double? ZHopFOver,
    double ZHopFPauseAdhesion,
    double? ZHopFPauseAdhesionOver,
    double FinishIroningDistance,
    double? FinishIroningDistanceOver,
    double LinearDensity,
    double? LinearDensityOver,
    double CostPerSpool,
    double? CostPerSpoolOver,
    double FiberSpoolLength,
    double? FiberSpoolLengthOver,
    double PrimingLineHeight,
    double? PrimingLineHeightOver,
    double PlasticDensity,
    double? PlasticDensityOver,
    double PlasticCostPerSpool,
    double? PlasticCostPerSpoolOver,
    double PlasticSpoolWeight,
    double? PlasticSpoolWeightOver,
    string Description,
    string DescriptionOver,
    int Version,
    bool IsBelmetoApproved)
{
    /// <summary>Наименование композита.</summary>
    ///
    /// Заполняется в полном соответствии с Таблицей On-line данных для слайсера.
    [MaxLength(200, ErrorMessage = "Макс. 200 символов")]
    [JsonProperty("n")]
    [JsonPropertyName("n")]
    public string Name { get; init; } = Name;
    /// <summary>Добавка к <see cref="Name">Name</see>.</summary>
    [MaxLength(200, ErrorMessage = "Макс. 200 символов")]
    [JsonProperty("no")]
    [JsonPropertyName("no")]
    public string NameOver { get; init; } = NameOver;
    /// <summary>Наименование волокна.</summary>
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("fn")]
    [JsonPropertyName("fn")]
    public string FiberName { get; init; } = FiberName;
    /// <summary>Добавка к <see cref="FiberName">FiberName</see>.</summary>
    [JsonProperty("fno")]
    [JsonPropertyName("fno")]
    public string FiberNameOver { get; init; } = FiberNameOver;
    /// <summary>Тип матрицы волокна.</summary>
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("ft")]
    [JsonPropertyName("ft")]
    public string FiberType { get; init; } = FiberType;
    /// <summary>Добавка к <see cref="FiberType">FiberType</see>.</summary>
    [MaxLength(100, ErrorMessage = "Макс. 100 символов")]
    [JsonProperty("fto")]
    [JsonPropertyName("fto")]
    public string FiberTypeOver { get; init; } = FiberTypeOver;
    /// <summary>Наименование производителя волокна.</summary>
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("fm")]
    [JsonPropertyName("fm")]
    public string FiberManufacturer { get; init; } = FiberManufacturer;
    /// <summary>Добавка к <see cref="FiberManufacturer">FiberManufacturer</see>.</summary>
    [JsonProperty("fmo")]
    [JsonPropertyName("fmo")]
    public string FiberManufacturerOver { get; init; } = FiberManufacturerOver;
    /// <summary>Наименование пластика основы.</summary>
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("pn")]
    [JsonPropertyName("pn")]
    public string PlasticName { get; init; } = PlasticName;
    /// <summary>Добавка к <see cref="PlasticName">PlasticName</see>.</summary>
    [JsonProperty("pno")]
    [JsonPropertyName("pno")]
    public string PlasticNameOver { get; init; } = PlasticNameOver;
    /// <summary>Тип матрицы пластика основы.</summary>
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("pt")]
    [JsonPropertyName("pt")]
    public string PlasticType { get; init; } = PlasticType;
    /// <summary>Добавка к <see cref="PlasticType">PlasticType</see>.</summary>
    [MaxLength(100, ErrorMessage = "Макс. 100 символов")]
    [JsonProperty("pto")]
    [JsonPropertyName("pto")]
    public string PlasticTypeOver { get; init; } = PlasticTypeOver;
    /// <summary>Наименование производителя пластика основы.</summary>
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("pm")]
    [JsonPropertyName("pm")]
    public string PlasticManufacturer { get; init; } = PlasticManufacturer;
    /// <summary>Добавка к <see cref="PlasticManufacturer">PlasticManufacturer</see>.</summary>
    [JsonProperty("pmo")]
    [JsonPropertyName("pmo")]
    public string PlasticManufacturerOver { get; init; } = PlasticManufacturerOver;
    /// <summary>Цвет пластика и волокна.</summary>
    /// 
    /// Требуется при наименовании нити.
    [Required(ErrorMessage = "Не указано")]
    [JsonProperty("c")]
    [JsonPropertyName("c")]
    public string Color { get; init; } = Color;
    /// <summary>Добавка к <see cref="Color">Color</see>.</summary>
    [JsonProperty("co")]
    [JsonPropertyName("co")]
    public string ColorOver { get; init; } = ColorOver;
    /// <summary>Диаметр волокна без пластиковой основы, мм.</summary>
    [Range(0.0002, 0.0006, ErrorMessage = "Вне диапазона (0.0002-0.0006)")]
    [JsonProperty("fd")]
    [JsonPropertyName("fd")]
    public double FiberDiameter { get; init; } = FiberDiameter;
    /// <summary>Добавка к <see cref="FiberDiameter">FiberDiameter</see>.</summary>
    [JsonProperty("fdo")]
    [JsonPropertyName("fdo")]
    public double? FiberDiameterOver { get; init; } = FiberDiameterOver;
    /// <summary>Диаметр пластика основы, мм.</summary>
    [Range(0.0002, 0.0006, ErrorMessage = "Вне диапазона (0.0002-0.0006)")]
    [JsonProperty("pd")]
    [JsonPropertyName("pd")]
    public double PlasticDiameter { get; init; } = PlasticDiameter;
    /// <summary>Добавка к <see cref="PlasticDiameter">PlasticDiameter</see>.</summary>
    [JsonProperty("pdo")]
    [JsonPropertyName("pdo")]
    public double? PlasticDiameterOver { get; init; } = PlasticDiameterOver;
    /// <summary>Коэффициент экструзии пластика.</summary>
    [Range(0.0, 2, ErrorMessage = "Вне диапазона (0.00-2.00)")]
    [JsonProperty("p")]
    [JsonPropertyName("p")]
    public double ExtrusionMultiplierP { get; init; } = ExtrusionMultiplierP;
    /// <summary>Добавка к <see cref="ExtrusionMultiplierP">ExtrusionMultiplierP</see>.</summary>
    [JsonProperty("po")]
    [JsonPropertyName("po")]
    public double? ExtrusionMultiplierPOver { get; init; } = ExtrusionMultiplierPOver;
    /// <summary>Температура печати пластика основы, °C.</summary>
    [PrinterParameterRange("TemperaturePrintMax")]
    [JsonProperty("t")]
    [JsonPropertyName("t")]
    public int TemperaturePrint { get; init; } = TemperaturePrint;
    /// <summary>Добавка к <see cref="TemperaturePrint">TemperaturePrint</see>.</summary>
    [JsonProperty("to")]
    [JsonPropertyName("to")]
    public int? TemperaturePrintOver { get; init; } = TemperaturePrintOver;
    /// <summary>Включить функцию разогрева сопла и простоя.</summary>
    [JsonProperty("ep")]
    [JsonPropertyName("ep")]
    public bool EnablePreheat { get; init; } = EnablePreheat;
    /// <summary>Добавка к <see cref="EnablePreheat">EnablePreheat</see>.</summary>
    [JsonProperty("epo")]
    [JsonPropertyName("epo")]
    public bool? EnablePreheatOver { get; init; } = EnablePreheatOver;
    /// <summary>Целевая температура нагрева, °C.</summary>
    /// 
    /// Является целевой также до выполнения команд начала печати.
    [PrinterParameterRange("TemperaturePreheatMax")]
    [JsonProperty("th")]
    [JsonPropertyName("th")]
    public int TemperaturePreheat { get; init; } = TemperaturePreheat;
    /// <summary>Добавка к <see cref="TemperaturePreheat">TemperaturePreheat</see>.</summary>
    [JsonProperty("tho")]
    [JsonPropertyName("tho")]
    public int? TemperaturePreheatOver { get; init; } = TemperaturePreheatOver;
    /// <summary>Температура печати бази, °C.</summary>
    [PrinterParameterRange("TemperatureBedMax")]
    [JsonProperty("tb")]
    [JsonPropertyName("tb")]
    public int BedTemperature { get; init; } = BedTemperature;
    /// <summary>Добавка к <see cref="BedTemperature">BedTemperature</see>.</summary>
    [JsonProperty("tbo")]
    [JsonPropertyName("tbo")]
    public int? BedTemperatureOver { get; init; } = BedTemperatureOver;
    /// <summary>Температура печати камеры, °C.</summary>
    [PrinterParameterRange("TemperatureChamberMax")]
    [JsonProperty("tc")]
    [JsonPropertyName("tc")]
    public int ChamberTemperature { get; init; } = ChamberTemperature;
    /// <summary>Добавка к <see cref="ChamberTemperature">ChamberTemperature</see>.</summary>
    [JsonProperty("tco")]
    [JsonPropertyName("tco")]
    public int? ChamberTemperatureOver { get; init; } = ChamberTemperatureOver;
    /// <summary>Выдержка при достижении температуры печати пластика основы, с.</summary>
    [PrinterParameterRange("TemperatureWaitMax")]
    [JsonProperty("tw")]
    [JsonPropertyName("tw")]
    public int TemperatureWait { get; init; } = TemperatureWait;
    /// <summary>Добавка к <see cref="TemperatureWait">TemperatureWait</see>.</summary>
    [JsonProperty("two")]
    [JsonPropertyName("two")]
    public int? TemperatureWaitOver { get; init; } = TemperatureWaitOver;
    /// <summary>Высота первых слоёв, мм.</summary>
    [Range(0.0002, 1, ErrorMessage = "Вне диапазона (0.0002-1)")]
    [JsonProperty("flh")]
    [JsonPropertyName("flh")]
    public double FirstLayersHeight { get; init; } = FirstLayersHeight;
    /// <summary>Добавка к <see cref="FirstLayersHeight">FirstLayersHeight</see>.</summary>
    [JsonProperty("flho")]
    [JsonPropertyName("flho")]
    public double? FirstLayersHeightOver { get; init; } = FirstLayersHeightOver;
    /// <summary>Температура печати пластика основы на первых слоях, °C.</summary>
    [PrinterParameterRange("TemperaturePrintMax")]
    [JsonProperty("tfl")]
    [JsonPropertyName("tfl")]
    public int TemperatureOnFLs { get; init; } = TemperatureOnFLs;
    /// <summary>Добавка к <see cref="TemperatureOnFLs">TemperatureOnFLs</see>.</summary>
    [JsonProperty("tflo")]
    [JsonPropertyName("tflo")]
    public int? TemperatureOnFLsOver { get; init; } = TemperatureOnFLsOver;
    /// <summary>Температура печати базы на первых слоёв, °C.</summary>
    [PrinterParameterRange("TemperatureBedMax")]
    [JsonProperty("tbfl")]
    [JsonPropertyName("tbfl")]
    public int BedTemperatureOnFLs { get; init; } = BedTemperatureOnFLs;
    /// <summary>Добавка к <see cref="BedTemperatureOnFLs">BedTemperatureOnFLs</see>.</summary>
    [JsonProperty("tbflo")]
    [JsonPropertyName("tbflo")]
    public int? BedTemperatureOnFLsOver { get; init; } = BedTemperatureOnFLsOver;
    /// <summary>Выбор активного управления вентиляторами печати в настройках печатного стола.</summary>
    [JsonProperty("epc")]
    [JsonPropertyName("epc")]
    public bool EnablePrintCooling { get; init; } = EnablePrintCooling;
    /// <summary>Добавка к <see cref="EnablePrintCooling">EnablePrintCooling</see>.</summary>
    [JsonProperty("epco")]
    [JsonPropertyName("epco")]
    public bool? EnablePrintCoolingOver { get; init; } = EnablePrintCoolingOver;
    /// <summary>Обороты регулярного вентилятора, %.</summary>
    /// 
    /// Выбор активного управления настройках печатного стола.
    [PrinterParameterRange("FanSpeedRegularMax")]
    [JsonProperty("rfs")]
    [JsonPropertyName("rfs")]
    public int RegularFanSpeed { get; init; } = RegularFanSpeed;
    /// <summary>Добавка к <see cref="RegularFanSpeed">RegularFanSpeed</see>.</summary>
    [JsonProperty("rfso")]
    [JsonPropertyName("rfso")]
    public int? RegularFanSpeedOver { get; init; } = RegularFanSpeedOver;
    /// <summary>Высота зоны автоматического перехода максимальных оборотов регулярного вентилятора, мм.</summary>
    /// 
    /// По достижению оборотов вентилятора до уровня <see cref="FirstLayersFanHeight">FirstLayersFanHeight</see>.
    [Range(0, 1000, ErrorMessage = "Вне диапазона (0-1000)")]
    [JsonProperty("flfh")]
    [JsonPropertyName("flfh")]
    public double FirstLayersFanHeight { get; init; } = FirstLayersFanHeight;
    /// <summary>Добавка к <see cref="FirstLayersFanHeight">FirstLayersFanHeight</see>.</summary>
    [JsonProperty("flfho")]
    [JsonPropertyName("flfho")]
    public double? FirstLayersFanHeightOver { get; init; } = FirstLayersFanHeightOver;
    /// <summary>Обороты вентилятора при высоте слоя печати меньше <see cref="FirstLayersFanHeight">FirstLayersFanHeight</see>, %.</summary>
    /// 
    /// Вентиляция на первых слоях не является полезной.
    [PrinterParameterRange("FanSpeedRegularMax")]
    [JsonProperty("flfs")]
    [JsonPropertyName("flfs")]
    public int FirstLayersFanSpeed { get; init; } = FirstLayersFanSpeed;
    /// <summary>Добавка к <see cref="FirstLayersFanSpeed">FirstLayersFanSpeed</see>.</summary>
    [JsonProperty("flfso")]
    [JsonPropertyName("flfso")]
    public int? FirstLayersFanSpeedOver { get; init; } = FirstLayersFanSpeedOver;
    /// <summary>Длина обратного выдавливания при вынужденной перемотке, мм</summary>
    [PrinterParameterRange("RetractionLengthMax")]
    [JsonProperty("rlot")]
    [JsonPropertyName("rlot")]
    public double RetractionLengthOnTravel { get; init; } = RetractionLengthOnTravel;
    /// <summary>Добавка к <see cref="RetractionLengthOnTravel">RetractionLengthOnTravel</see>.</summary>
    [JsonProperty("rlotd")]
    [JsonPropertyName("rlotd")]
    public double? RetractionLengthOnTravelOver { get; init; } = RetractionLengthOnTravelOver;
    /// <summary>Длина обратного выдавливания при вынужденной замене нити, мм</summary>
    [PrinterParameterRange("RetractionLengthMax")]
    [JsonProperty("rltc")]
    [JsonPropertyName("rltc")]
    public double RetractionLengthOnToolChange { get; init; } = RetractionLengthOnToolChange;
    /// <summary>Добавка к <see cref="RetractionLengthOnToolChange">RetractionLengthOnToolChange</see>.</summary>
    [JsonProperty("rltcd")]
    [JsonPropertyName("rltcd")]
    public double? RetractionLengthOnToolChangeOver { get; init; } = RetractionLengthOnToolChangeOver;
    /// <summary>Скорость движения пластика в зоне основы, мм/с.</summary>
    [PrinterParameterRange("ExtrusionSpeedMax")]
    [JsonProperty("esp")]
    [JsonPropertyName("esp")]
    public int ExtrusionSpeedP { get; init; } = ExtrusionSpeedP;
    /// <summary>Добавка к <see cref="ExtrusionSpeedP">ExtrusionSpeedP</see>.</summary>
    [JsonProperty("espo")]
    [JsonPropertyName("espo")]
    public int? ExtrusionSpeedPOver { get; init; } = ExtrusionSpeedPOver;
    /// <summary>Длина дозагрузки в зону основы, мм.</summary>
    /// 
    /// Если > 0, то захват происходит не только в зоне основы, но и в переходной зоне.
    [PrinterParameterRange("ExtraLengthMax")]
    [JsonProperty("elp")]
    [JsonPropertyName("elp")]
    public double ExtraLengthP { get; init; } = ExtraLengthP;
    /// <summary>Добавка к <see cref="ExtraLengthP">ExtraLengthP</see>.</summary>
    [JsonProperty("elpo")]
    [JsonPropertyName("elpo")]
    public double? ExtraLengthPOver { get; init; } = ExtraLengthPOver;
    /// <summary>Длина дозагрузки в зону основы при замене нити, мм.</summary>
    [PrinterParameterRange("ExtraLengthMax")]
    [JsonProperty("elptc")]
    [JsonPropertyName("elptc")]
    public double ExtraLengthPOnToolChange { get; init; } = ExtraLengthPOnToolChange;
    /// <summary>Добавка к <see cref="ExtraLengthPOnToolChange">ExtraLengthPOnToolChange</see>.</summary>
    [JsonProperty("elptco")]
    [JsonPropertyName("elptco")]
    public double? ExtraLengthPOnToolChangeOver { get; init; } = ExtraLengthPOnToolChangeOver;
    /// <summary>Скорость движения пластика при обратном выдавливании и дозагрузке, мм/с.</summary>
    [PrinterParameterRange("RetractionSpeedMax")]
    [JsonProperty("rs")]
    [JsonPropertyName("rs")]
    public int RetractionSpeed { get; init; } = RetractionSpeed;
    /// <summary>Добавка к <see cref="RetractionSpeed">RetractionSpeed</see>.</summary>
    [JsonProperty("rso")]
    [JsonPropertyName("rso")]
    public int? RetractionSpeedOver { get; init; } = RetractionSpeedOver;
    /// <summary>Скорость движения пластика в зоне доплавления, мм/с.</summary>
    [PrinterParameterRange("ExtrusionSpeedMax")]
    [JsonProperty("esf")]
    [JsonPropertyName("esf")]
    public int ExtrusionSpeedF { get; init; } = ExtrusionSpeedF;
    /// <summary>Добавка к <see cref="ExtrusionSpeedF">ExtrusionSpeedF</see>.</summary>
    [JsonProperty("esfo")]
    [JsonPropertyName("esfo")]
    public int? ExtrusionSpeedFOver { get; init; } = ExtrusionSpeedFOver;
    /// <summary>Величина подъёма Z, мм.</summary>
    [Range(0, 1, ErrorMessage = "Вне диапазона (0-1)")]
    [JsonProperty("zhf")]
    [JsonPropertyName("zhf")]
    public double ZHopF { get; init; } = ZHopF;
    /// <summary>Добавка к <see cref="ZHopF">ZHopF</see>.</summary>
    [JsonProperty("zhfo")]
    [JsonPropertyName("zhfo")]
    public double? ZHopFOver { get; init; } = ZHopFOver;
    /// <summary>Величина подъёма Z при паузе, мм.</summary>
    [Range(0, 1, ErrorMessage = "Вне диапазона (0-1)")]
    [JsonProperty("zhfpa")]
    [JsonPropertyName("zhfpa")]
    public double ZHopFPauseAdhesion { get; init; } = ZHopFPauseAdhesion;
    /// <summary>Добавка к <see cref="ZHopFPauseAdhesion">ZHopFPauseAdhesion</see>.</summary>
    [JsonProperty("zhfpao")]
    [JsonPropertyName("zhfpao")]
    public double? ZHopFPauseAdhesionOver { get; init; } = ZHopFPauseAdhesionOver;
    /// <summary>Длина пробельной области в конце проходки для устранения перекоса нити, мм.</summary>
    /// 
    /// 0 если не надо.
    [Range(0, 1, ErrorMessage = "Вне диапазона (0-1)")]
    [JsonProperty("fid")]
    [JsonPropertyName("fid")]
    public double FinishIroningDistance { get; init; } = FinishIroningDistance;
    /// <summary>Добавка к <see cref="FinishIroningDistance">FinishIroningDistance</see>.</summary>
    [JsonProperty("fido")]
    [JsonPropertyName("fido")]
    public double? FinishIroningDistanceOver { get; init; } = FinishIroningDistanceOver;
    /// <summary>Погонная плотность волокна, г/м.</summary>
    /// 
    /// Рассчитывается как массовая доля волокна от плотности,
    /// относится к бухте исходного полимерного прутка (с текучим пластиком).
    [Range(0, 10, ErrorMessage = "Вне диапазона (0-10)")]
    [JsonProperty("ld")]
    [JsonPropertyName("ld")]
    public double LinearDensity { get; init; } = LinearDensity;
    /// <summary>Добавка к <see cref="LinearDensity">LinearDensity</see>.</summary>
    [JsonProperty("ldo")]
    [JsonPropertyName("ldo")]
    public double? LinearDensityOver { get; init; } = LinearDensityOver;
    /// <summary>Цена катушки с волокном, BYN.</summary>
    /// 
    /// Бухта исходной полимерной нити (с текучим пластиком).
    /// Нолик зарезервирован для проектов,
    /// где унифицировать стоимость проходки не имеет смысла.
    [Range(0, 50, ErrorMessage = "Вне диапазона (0-50)")]
    [JsonProperty("cs")]
    [JsonPropertyName("cs")]
    public double CostPerSpool { get; init; } = CostPerSpool;
    /// <summary>Добавка к <see cref="CostPerSpool">CostPerSpool</see>.</summary>
    [JsonProperty("cso")]
    [JsonPropertyName("cso")]
    public double? CostPerSpoolOver { get; init; } = CostPerSpoolOver;
    /// <summary>Длина нового пластикового прутка, мм.</summary>
    /// 
    /// Новая бухта исходного полимерного прутка (без волокна).
    [Required(ErrorMessage = "Не указаны длина пластикового прутка")]
    [Range(1, 10000, ErrorMessage = "Укажите корректное значение \"Длина нового пластикового прутка\"")]
    [JsonProperty("fsl")]
    [JsonPropertyName("fsl")]
    public double FiberSpoolLength { get; init; } = FiberSpoolLength;
    /// <summary>Добавка к <see cref="FiberSpoolLength">FiberSpoolLength</see>.</summary>
    [JsonProperty("fslo")]
    [JsonPropertyName("fslo")]
    public double? FiberSpoolLengthOver { get; init; } = FiberSpoolLengthOver;
    /// <summary>Высота начального этапа, мм.</summary>
    /// 
    /// Тестовый пластиковый (без волокна) слой для контроля стабильности захвата.
    [Range(0, 10, ErrorMessage = "Вне диапазона (0-10)")]
    [JsonProperty("plh")]
    [JsonPropertyName("plh")]
    public double PrimingLineHeight { get; init; } = PrimingLineHeight;
    /// <summary>Добавка к <see cref="PrimingLineHeight">PrimingLineHeight</see>.</summary>
    [JsonProperty("plho")]
    [JsonPropertyName("plho")]
    public double? PrimingLineHeightOver { get; init; } = PrimingLineHeightOver;
    /// <summary>Плотность пластика, г/см^3.</summary>
    /// 
    /// Ориентиром для плотности может быть таблица онлайн-данных
    /// осторожно - числа для плотности даны не в г/см^3
    [Range(0, 3, ErrorMessage = "Вне диапазона (0-3)")]
    [JsonProperty("pde")]
    [JsonPropertyName("pde")]
    public double PlasticDensity { get; init; } = PlasticDensity;
    /// <summary>Добавка к <see cref="PlasticDensity">PlasticDensity</see>.</summary>
    [JsonProperty("pdeo")]
    [JsonPropertyName("pdeo")]
    public double? PlasticDensityOver { get; init; } = PlasticDensityOver;
    /// <summary>Цена новой бухты полимерного прутка, BYN.</summary>
    /// 
    /// Бухта исходной полимерной нити (без волокна).
    /// Нолик зарезервирован для проектов,
    /// где унифицировать стоимость проходки не имеет смысла.
    [Range(0, 50, ErrorMessage = "Вне диапазона (0-50)")]
    [JsonProperty("pcs")]
    [JsonPropertyName("pcs")]
    public double PlasticCostPerSpool { get; init; } = PlasticCostPerSpool;
    /// <summary>Добавка к <see cref="PlasticCostPerSpool">PlasticCostPerSpool</see>.</summary>
    [JsonProperty("pcso")]
    [JsonPropertyName("pcso")]
    public double? PlasticCostPerSpoolOver { get; init; } = PlasticCostPerSpoolOver;
    /// <summary>Вес новой бухты пластикового прутока, кг.</summary>
    /// 
    /// Вес пластика, как определено производителем.
    /// Нолик зарезервирован для проектов,
    /// где унифицировать стоимость проходки не имеет смысла.
    [Range(0, 3, ErrorMessage = "Вне диапазона (0-3)")]
    [JsonProperty("psw")]
    [JsonPropertyName("psw")]
    public double PlasticSpoolWeight { get; init; } = PlasticSpoolWeight;
    /// <summary>Добавка к <see cref="PlasticSpoolWeight">PlasticSpoolWeight</see>.</summary>
    [JsonProperty("pswo")]
    [JsonPropertyName("pswo")]
    public double? PlasticSpoolWeightOver { get; init; } = PlasticSpoolWeightOver;
    /// <summary>Любая требуемая для идентификации материала информация, куски URL.</summary>
    [JsonProperty("d")]
    [JsonPropertyName("d")]
    public string Description { get; init; } = Description;
    /// <summary>Добавка к <see cref="Description">Description</see>.</summary>
    [JsonProperty("do")]
    [JsonPropertyName("do")]
    public string DescriptionOver { get; init; } = DescriptionOver;
    /// <summary>Соответствие версии компилятора.</summary>
    [Range(4, ModelCompiler.Version, ErrorMessage = "Корректно отражается последней версией библиотеки")]
    [JsonProperty("v")]
    [JsonPropertyName("v")]
    public int Version { get; init; } = Version;
    /// <summary>Входит в число одобренных производителем настроек.</summary>
    [JsonPropertyName("a")]
    [JsonProperty("a")]
    public bool IsBelmetoApproved { get; init; } = IsBelmetoApproved;
}
