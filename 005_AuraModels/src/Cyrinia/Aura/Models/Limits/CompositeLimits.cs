using System;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Limits
{
    public class CompositeLimits
    {

        // ********************************************************* MATERIALS

        private ValueInfo<Edition> _edition = new(Enums.Edition.OPEN, Enums.Edition.OPEN);
        /// <summary>
        /// Lowest required edition or <see cref="Enums.Edition.OPEN"/> if it doesn't matter
        /// </summary>
        public ValueInfo<Edition> Edition { get => _edition; set => _edition = value; }

        private ValueInfo<string> _name = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "Material Name");
        /// <summary>
        /// Name of a material
        /// </summary>
        public ValueInfo<string> Name { get => _name; set => _name = value; }

        private ValueInfo<string> _fiberName = new(Enums.Edition.OPEN, "ML_Fiber (Sun 2022)");
        /// <summary>
        /// Name of the fiber
        /// </summary>
        public ValueInfo<string> FiberName { get => _fiberName; set => _fiberName = value; }

        private ValueInfo<string> _fiberType = new(Enums.Edition.OPEN, "CFiber");
        /// <summary>
        /// Type of the fiber
        /// </summary>
        public ValueInfo<string> FiberType { get => _fiberType; set => _fiberType = value; }

        private ValueInfo<string> _fiberManufacturer = new(Enums.Edition.OPEN, "Bambu Lab");
        /// <summary>
        /// Manufacturer of the fiber
        /// </summary>
        public ValueInfo<string> FiberManufacturer { get => _fiberManufacturer; set => _fiberManufacturer = value; }

        private ValueInfo<string> _plasticName = new(Enums.Edition.OPEN, "Bambu Support Filament (Bambu 2022)");
        public ValueInfo<string> PlasticName { get => _plasticName; set => _plasticName = value; }

        private ValueInfo<string> _plasticType = new(Enums.Edition.OPEN, "SUPPORT");
        /// <summary>
        /// Type of the plastic
        /// </summary>
        public ValueInfo<string> PlasticType { get => _plasticType; set => _plasticType = value; }

        private ValueInfo<string> _plasticManufacturer = new(Enums.Edition.OPEN, "");
        /// <summary>
        /// Manufacturer of the plastic
        /// </summary>
        public ValueInfo<string> PlasticManufacturer { get => _plasticManufacturer; set => _plasticManufacturer = value; }

        private ValueInfo<string> _color = new(Enums.Edition.OPEN, "OTHER");
        /// <summary>
        /// Color of the fiber/plastic
        /// </summary>
        public ValueInfo<string> Color { get => _color; set => _color = value; }

        private ValueInfoLimit<double> _fiberDiameter = new(Enums.Edition.OPEN, 0.35, .1, 2);
        /// <summary>
        /// Diameter of the fiber in millimeters
        /// </summary>
        public ValueInfoLimit<double> FiberDiameter { get => _fiberDiameter; set => _fiberDiameter = value; }

        private ValueInfoLimit<double> _plasticDiameter = new(Enums.Edition.OPEN, 1.75, .1, 10);
        /// <summary>
        /// Diameter of the plastic filament in millimeters
        /// </summary>
        public ValueInfoLimit<double> PlasticDiameter { get => _plasticDiameter; set => _plasticDiameter = value; }

        private ValueInfoLimit<double> _extrusionMultiplierP = new(Enums.Edition.OPEN, 1, .1, 10);
        /// <summary>
        /// Extrusion multiplier of the nylon
        /// </summary>
        public ValueInfoLimit<double> ExtrusionMultiplierP { get => _extrusionMultiplierP; set => _extrusionMultiplierP = value; }

        private ValueInfoLimit<int> _temperaturePrint = new(Enums.Edition.OPEN, 200, 50, 500);
        /// <summary>
        /// Nozzle's target temperature of the fiber
        /// </summary>
        public ValueInfoLimit<int> TemperaturePrint { get => _temperaturePrint; set => _temperaturePrint = value; }

        private ValueInfo<bool> _enablePreheat = new(Enums.Edition.OPEN, false);
        /// <summary>
        /// Enable preheating of the fiber
        /// </summary>
        public ValueInfo<bool> EnablePreheat { get => _enablePreheat; set => _enablePreheat = value; }

        private ValueInfoLimit<int> _temperaturePreheat = new(Enums.Edition.OPEN, 180, 20, 500);
        /// <summary>
        /// Nozzle's target temperature of the nylon while in storage (and/or during pauses and for FLS)
        /// </summary>
        public ValueInfoLimit<int> TemperaturePreheat { get => _temperaturePreheat; set => _temperaturePreheat = value; }

        private ValueInfoLimit<int> _bedTemperature = new(Enums.Edition.OPEN, 40, 20, 500);
        /// <summary>
        /// Bed's target temperature during printing (except the first few layers)
        /// </summary>
        public ValueInfoLimit<int> BedTemperature { get => _bedTemperature; set => _bedTemperature = value; }

        private ValueInfoLimit<int> _chamberTemperature = new(Enums.Edition.OPEN, 25, 0, 500);
        /// <summary>
        /// Chamber's target temperature during printing (except the first few layers)
        /// </summary>
        public ValueInfoLimit<int> ChamberTemperature { get => _chamberTemperature; set => _chamberTemperature = value; }

        private ValueInfoLimit<int> _temperatureWait = new(Enums.Edition.OPEN, 150, 20, 500);
        /// <summary>
        /// The target temperature of the chamber and/or material to wait for
        /// <para>NOTE: in .ini this property is called ChamberTemperatureWait</para>
        /// </summary>
        public ValueInfoLimit<int> TemperatureWait { get => _temperatureWait; set => _temperatureWait = value; }

        private ValueInfoLimit<double> _firstLayersHeight = new(Enums.Edition.OPEN, .5, 0, 10000);
        public ValueInfoLimit<double> FirstLayersHeight { get => _firstLayersHeight; set => _firstLayersHeight = value; }

        private ValueInfoLimit<int> _temperatureOnFLs = new(Enums.Edition.OPEN, 210, 50, 500);
        /// <summary>
        /// Nozzle's target temperature of the fiber, only during the first few layers
        /// </summary>
        public ValueInfoLimit<int> TemperatureOnFLs { get => _temperatureOnFLs; set => _temperatureOnFLs = value; }

        private ValueInfoLimit<int> _bedTemperatureOnFLs = new(Enums.Edition.OPEN, 40, 20, 500);
        /// <summary>
        /// Bed's target temperature during printing, only during the first few layers
        /// </summary>
        public ValueInfoLimit<int> BedTemperatureOnFLs { get => _bedTemperatureOnFLs; set => _bedTemperatureOnFLs = value; }

        private ValueInfo<bool> _enablePrintCooling = new(Enums.Edition.OPEN, false);
        /// <summary>
        /// Enable fans during printing
        /// </summary>
        public ValueInfo<bool> EnablePrintCooling { get => _enablePrintCooling; set => _enablePrintCooling = value; }

        private ValueInfoLimit<int> _regularFanSpeed = new(Enums.Edition.OPEN, 50, 0, 100);
        /// <summary>
        /// Power percentage of the part fans
        /// </summary>
        public ValueInfoLimit<int> RegularFanSpeed { get => _regularFanSpeed; set => _regularFanSpeed = value; }

        private ValueInfoLimit<double> _firstLayersFanHeight = new(Enums.Edition.OPEN, .5, 0, 1000000);
        public ValueInfoLimit<double> FirstLayersFanHeight { get => _firstLayersFanHeight; set => _firstLayersFanHeight = value; }

        private ValueInfoLimit<int> _firstLayersFanSpeed = new(Enums.Edition.OPEN, 25, 0, 100);
        /// <summary>
        /// Power percentage of the part fans, only during first layers
        /// </summary>
        public ValueInfoLimit<int> FirstLayersFanSpeed { get => _firstLayersFanSpeed; set => _firstLayersFanSpeed = value; }

        private ValueInfoLimit<double> _retractionLengthOnTravel = new(Enums.Edition.OPEN, 4.5, 0, 1000);
        /// <summary>
        /// Retract length during travel [mm]. Prusa: 1.5 for Bowden and 0.5 for direct.
        /// </summary>
        public ValueInfoLimit<double> RetractionLengthOnTravel { get => _retractionLengthOnTravel; set => _retractionLengthOnTravel = value; }

        private ValueInfoLimit<double> _retractionLengthOnToolChange = new(Enums.Edition.OPEN, 15, 0, 1000);
        /// <summary>
        /// Extra motion between filament changes [mm]
        /// </summary>
        public ValueInfoLimit<double> RetractionLengthOnToolChange { get => _retractionLengthOnToolChange; set => _retractionLengthOnToolChange = value; }

        private ValueInfoLimit<int> _extrusionSpeedP = new(Enums.Edition.OPEN, 6, 1, 1000);
        /// <summary>
        /// Extrusion speed of the nylon (multiplies X by F ratio)
        /// <para>!!!NOTE: .ini unit = [mm/s]. In-app unit = [mm/min]</para>
        /// </summary>
        public ValueInfoLimit<int> ExtrusionSpeedP { get => _extrusionSpeedP; set => _extrusionSpeedP = value; }

        private ValueInfoLimit<double> _extraLengthP = new(Enums.Edition.OPEN, 0, -1000, 1000);
        /// <summary>
        /// Length of extra filament that's extruded:
        /// <br></br> - after every retraction
        /// <br></br> - before every un-retraction 
        /// </summary>
        public ValueInfoLimit<double> ExtraLengthP { get => _extraLengthP; set => _extraLengthP = value; }

        private ValueInfoLimit<double> _extraLengthPOnToolChange = new(Enums.Edition.OPEN, 0, -1000, 1000);
        /// <summary>
        /// Length of extra filament that's extruded:
        /// <br></br> - after retraction of this filament on toolchange
        /// <br></br> - before unretraction of this filament on toolchange 
        /// </summary>
        public ValueInfoLimit<double> ExtraLengthPOnToolChange { get => _extraLengthPOnToolChange; set => _extraLengthPOnToolChange = value; }

        private ValueInfoLimit<int> _retractionSpeed = new(Enums.Edition.OPEN, 10, 1, 1000);
        /// <summary>
        /// Retract speed during travel [mm/s]
        /// </summary>
        public ValueInfoLimit<int> RetractionSpeed { get => _retractionSpeed; set => _retractionSpeed = value; }

        private ValueInfoLimit<int> _extrusionSpeedF = new(Enums.Edition.OPEN, 10, 1, 1000);
        /// <summary>
        /// Extrusion speed of the fiber (multiplies X by F ratio)
        /// <para>!!!NOTE: .ini unit = [mm/s]. In-app unit = [mm/min]</para>
        /// </summary>
        public ValueInfoLimit<int> ExtrusionSpeedF { get => _extrusionSpeedF; set => _extrusionSpeedF = value; }

        private ValueInfoLimit<double> _zHopF = new(Enums.Edition.OPEN, .5, 0, 100);
        /// <summary>
        /// Fiber z-hop size [mm]
        /// </summary>
        public ValueInfoLimit<double> ZHopF { get => _zHopF; set => _zHopF = value; }

        private ValueInfoLimit<double> _zHopFPauseAdhesion = new(Enums.Edition.OPEN, 1, 0, 1000);
        /// <summary>
        /// Fiber z-hop size on pause (ADHESION) [mm]
        /// </summary>
        public ValueInfoLimit<double> ZHopFPauseAdhesion { get => _zHopFPauseAdhesion; set => _zHopFPauseAdhesion = value; }

        private ValueInfoLimit<double> _finishIroningDistance = new(Enums.Edition.OPEN, 2, 0, 1000);
        /// <summary>
        /// After printing, this distance over the sides will be covered with fibers
        /// </summary>
        public ValueInfoLimit<double> FinishIroningDistance { get => _finishIroningDistance; set => _finishIroningDistance = value; }

        private ValueInfoLimit<double> _linearDensity = new(Enums.Edition.OPEN, 150, 1, 1000);
        /// <summary>
        /// Linear density of the fiber in g/1000m (or tex) (1500 denier fiber has linear density of 1500) (150 denier = 15 tex)
        /// </summary>
        public ValueInfoLimit<double> LinearDensity { get => _linearDensity; set => _linearDensity = value; }

        private ValueInfoLimit<double> _costPerSpool = new(Enums.Edition.OPEN, 140, 0, 10000000);
        /// <summary>
        /// €, $, £, ¥ - currency-neutral
        /// </summary>
        public ValueInfoLimit<double> CostPerSpool { get => _costPerSpool; set => _costPerSpool = value; }

        private ValueInfoLimit<double> _fiberSpoolLength = new(Enums.Edition.OPEN, 1000, 0.1, 10000000);
        /// <summary>
        /// Fiber length in meters
        /// </summary>
        public ValueInfoLimit<double> FiberSpoolLength { get => _fiberSpoolLength; set => _fiberSpoolLength = value; }

        private ValueInfoLimit<double> _primingLineHeight = new(Enums.Edition.OPEN, .175, 0.05, 100);
        /// <summary>
        /// Z distance over the part to push Nylon for N/Pa).
        /// </summary>
        public ValueInfoLimit<double> PrimingLineHeight { get => _primingLineHeight; set => _primingLineHeight = value; }

        private ValueInfoLimit<double> _plasticDensity = new(Enums.Edition.OPEN, 1.23, .1, 10);
        /// <summary>
        /// in g/cm3
        /// </summary>
        public ValueInfoLimit<double> PlasticDensity { get => _plasticDensity; set => _plasticDensity = value; }

        private ValueInfoLimit<double> _plasticCostPerSpool = new(Enums.Edition.OPEN, 20, 0, 10000000);
        /// <summary>
        /// €, $, £, ¥ - currency-neutral
        /// </summary>
        public ValueInfoLimit<double> PlasticCostPerSpool { get => _plasticCostPerSpool; set => _plasticCostPerSpool = value; }

        private ValueInfoLimit<double> _plasticSpoolWeight = new(Enums.Edition.OPEN, 1000, 1, 20000);
        /// <summary>
        /// Weight of the plastic spool (W/O spool) in grams
        /// </summary>
        public ValueInfoLimit<double> PlasticSpoolWeight { get => _plasticSpoolWeight; set => _plasticSpoolWeight = value; }

        // ********************************************************* INFO

        private ValueInfoLimit<int> _version = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 214748364);
        /// <summary>
        /// for .ini file
        /// </summary>
        public ValueInfoLimit<int> Version { get => _version; set => _version = value; }


        private ValueInfo<string> _description = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "");
        /// <summary>
        /// for .ini file
        /// </summary>
        public ValueInfo<string> Description { get => _description; set => _description = value; }
    }
}
