/*
 * Splits layer entities into consecutive groups, each ending at an element the selector accepts,
 * keeping input order.
 */
namespace Cyrinia.EntityFiller;

public static class LayerEntityExtension
{
    public static List<List<T>> GetMacroGroups<T>(this IEnumerable<T> mls, Func<T, bool> selector)
        where T : class, ILayerEntity
    {
        List<List<T>> macroLayerGroups = [];
        List<T>? macroLayerGroup = [];
        foreach (T? method in mls)
        {
            macroLayerGroup.Add(method);

            if (!selector(method))
            {
                continue;
            }

            macroLayerGroups.Add(macroLayerGroup);
            macroLayerGroup = [];
        }

        // Leftovers after the last accepted element throw: [a, b*, c] fails on c.
        if (macroLayerGroup.Count > 0)
        {
            throw new Exception();
        }

        return macroLayerGroups;
    }
}
