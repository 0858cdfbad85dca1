using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Aura.CORE;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SlicingEngine;

namespace Aura.Managers
{
    /// <summary>
    /// Slices the models on the plate (with their layup rules and masks) with the session's settings.
    /// </summary>
    public interface ISlicingManager
    {
        Task<(GenerationResult? Result, Exception? Error)> GenerateAsync(List<EntityAssembly> entityWithDataItems, ISessionModel session,
            Edition edition, GenerationService generationData, CancellationToken ct);
    }
}
