namespace Cyrinia.LayersStruct
{
    /// <summary>
    /// Gives the extrusion path a layer holds (the micro layer of a spiral vase)
    /// </summary>
    public interface IExtrusionPathProvider
    {
        ExtrusionPath FindExtrusionPath(int infillSBottomLayerCount);
    }
}
