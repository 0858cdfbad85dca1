/*
 * Holds an edition value and, in the generic subclass, a min/max pair of any type; every field is
 * readonly and set only by constructors.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Settings.Limits;

public class Editioned
{
    private readonly Edition edition;
    public Edition Edition => edition; 
    public Editioned()
    { 
    }
    public Editioned(Edition edition)
    {
        this.edition = edition;
    }
}

public class EditionedLimited<T>: Editioned
{
    private readonly T min;
    private readonly T max;
    public T Min => min;
    public T Max => max ;
    /// <summary>
    /// Parameterless and edition-only constructors leave Min and Max at default(T), for example 0
    /// for int.
    /// </summary>
    public EditionedLimited()
    { 
    }
    public EditionedLimited(Edition edition): base(edition)
    { 
    }
    public EditionedLimited(Edition edition, T min, T max) : base(edition)
    {
        this.min = min;
        this.max = max;
    }
}
