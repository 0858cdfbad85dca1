/*
 * Runs one CLI slicing job: checks the license, starts SlicingManager.GenerateAsync without
 * awaiting it, then polls two flags that the task sets until it finishes or fails. Progress events
 * from GenerationService drive a console progress bar in the meantime.
 */
using System;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Luna.ConsoleProgressBar;
using System.Threading.Tasks;
using System.Threading;

namespace Aura.CLI
{
  class SlicingProcessor
  {
    private bool _slicingFinished = false;
    private bool _slicingError = false;
    private ConsoleProgressBar _progressBar;

    private LicenseManager _licenseManager;

    public bool Process(Program.Options options, LicenseManager licenseManager)
    {
      _licenseManager = licenseManager;

      // HasFlag needs every bit of OPEN set in both Edition and EditionPackage; otherwise nothing
      // is sliced and false is returned.
      if (!_licenseManager.Edition.HasFlag(Edition.OPEN) || !_licenseManager.EditionPackage.HasFlag(EditionPackage.OPEN))
      {
        Console.Write("Aura.CLI can only be used with Aura.OPEN license");
        return false;
      }

      if (!_licenseManager.HasPremium)
      {
        Console.Write("Aura Premium license not found");
        return false;
      }

      var generationData = new GenerationService();
      // Must be subscribed before slicing starts so that early progress reports reach the bar.
      generationData.PercentProgressChanged += OnProgressChanged;

      var cts = new CancellationTokenSource();

      Console.Write("Slicing > ");
      _progressBar = new ConsoleProgressBar
      {
        // Specify the number of blocks, default is 10
        NumberOfBlocks = 40,
        // Specify the foreground colour, default is white
        ForegroundColor = ConsoleColor.Cyan,
        // Specify the starting bracket, default is [
        StartBracket = "[",
        // Specify the ending bracket, default is ]
        EndBracket = "]",
        // Specify the completed block character, default is #
        CompletedBlock = "=",
        // Specify the incomplete block character, default is -
        IncompleteBlock = " ",
        // Specify the animation sequence, default is -\|/
        AnimationSequence = @"|/-\-"
      };

      // Not awaited: control goes straight into the polling loop, and failures reach it only
      // through _slicingError.
      GenerateAsync(options, generationData, _licenseManager.Edition, cts.Token);

      // Spins without pausing; finish is checked before the error flag, which is read only in the
      // loop condition.
      do
      {
        if (cts.Token.IsCancellationRequested)
        {
          Console.WriteLine("Slicing cancelled");
          return true;
        }

        if (_slicingFinished)
        {
          Console.WriteLine();
          Console.WriteLine("Finished");
          return true;
        }
      } while (!_slicingError);

      Console.Error.WriteLine("Error during slicing");
      return false;
    }

    private async Task GenerateAsync(Program.Options options, GenerationService generationData, Edition edition, CancellationToken ct)
    {
      var meshService = new MeshService();
      var fileService = new FileService();
      var jsonService = new JsonService();
      var partHelper = new PartHelper(meshService, fileService, jsonService);
      var sm = new SlicingManager(_licenseManager, partHelper, fileService, jsonService);

      try
      {
        await sm.GenerateAsync(options, edition, generationData, ct);
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("Slicing failed: " + e.Message + " " + e.StackTrace);
        // Set before the rethrow so the polling loop ends and Process returns false; the rethrow
        // only faults the task that Process does not await.
        _slicingError = true;
        throw;
      }

      // The bar is forced full and the 100 ms delay passes before _slicingFinished is set, so
      // Finished prints only after that.
      _progressBar.Report(1);
      await Task.Delay(100);

      _slicingFinished = true;
    }

    private void OnProgressChanged(object sender, int progress)
    {
      // Dividing by 100.0 avoids integer division, e.g. 37 gives 0.37.
      _progressBar.Report(progress / 100.0);
    }
  }
}
