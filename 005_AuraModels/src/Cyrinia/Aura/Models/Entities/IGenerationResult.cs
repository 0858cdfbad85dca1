/*
 * Mutable holder for a generation result: a timestamp, G-code text, a part mass and a time. Each
 * value sits in a private field behind a get/set property, with no checks.
 */
using System;

namespace Cyrinia.Aura.Models.Entities;

public class IGenerationResult
{
    private DateTime _dateTime;
    
    private string _gCode;

    private double _partMass;
    
    private double _time;

    public DateTime DateTime
    {
        get => _dateTime;
        set => _dateTime = value;
    }

    public string GCode
    {
        get => _gCode;
        set => _gCode = value;
    }

    public double PartMass
    {
        get => _partMass;
        set => _partMass = value;
    }

    public double Time
    {
        get => _time;
        set => _time = value;
    }
}
