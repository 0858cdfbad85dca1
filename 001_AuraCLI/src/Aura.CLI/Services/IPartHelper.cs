/*
 * Declares building one part from a layup entity, and asynchronously loading part lists either
 * from model paths with build-plate sizes or from one input file.
 */
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SlicingEngine;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Aura.CLI
{
  public interface IPartHelper
  {
    Part CreatePart(EntityWithLayupData entity);
    Task<List<Part>> LoadPartsAsync(List<string> modelPaths, bool center, double buildPlateXSize, double buildPlateYSize);
    Task<List<Part>> LoadPartsAsync(string inputFilePath);
  }
}
