using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.SlicingEngine
{
    public interface ISlicingEngine
    {
        Task<(IGenerationResult?, Exception?)> GenerateAsync(SessionSet sessionSet, List<Part> parts, GenerationService generationData,
            CancellationToken ct, IGenerationResultBuilder resultBuilder = null!);
    }
}
