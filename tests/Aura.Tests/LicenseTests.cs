using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Xunit;

namespace Aura.Tests;

// The licence manager over the licence server stand-in, which refuses everything.
[Collection("licence edition")]
public class LicenseTests : IDisposable
{
    // a manager sets the process-wide License.Edition: give the other tests back the default
    public void Dispose() => License.Edition = Edition.OPEN;

    [Fact]
    public void NewManagerWithoutLicenceIsNeatWithoutPremium()
    {
        var manager = new LicenseManager();

        Assert.Equal(LicenseStatus.NONE, manager.LicenseStatus);
        Assert.Equal(Edition.NEAT, manager.Edition);
        Assert.Equal(Edition.NEAT, manager.GetCurrentMaxEdition());
        Assert.Equal(EditionPackage.NEAT, manager.EditionPackage);
        Assert.Equal(EditionFlag.NONE, manager.EditionFlag);
        Assert.False(manager.HasPremium);
        Assert.False(manager.LicenseError.Flag);
        Assert.Equal("NEAT", manager.EditionToString());
        Assert.False(manager.TrySetTrial());
    }

    [Fact]
    public void EveryActivationAndDeactivationIsRefused()
    {
        var manager = new LicenseManager();
        string request = Path.GetTempFileName();

        Assert.Equal(LicenseActivationResult.FAIL, manager.ActivateTrial());
        Assert.Equal(LicenseActivationResult.FAIL, manager.ActivateOnline("AAAA-BBBB-CCCC"));
        Assert.Equal(LicenseActivationResult.FAIL, manager.ActivateOffline("AAAA-BBBB-CCCC", request));
        Assert.Equal(LicenseActivationResult.FAIL, manager.DeactivateOnline());
        Assert.Equal(LicenseActivationResult.FAIL, manager.SaveOfflineDeactivationRequest(request));
        string offline = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Assert.Throws<Cryptlex.LexActivatorException>(() => manager.SaveOfflineActivationRequest("AAAA-BBBB-CCCC", offline));
        Assert.False(File.Exists(offline));

        Assert.Equal(Edition.NEAT, manager.Edition);
        Assert.False(manager.HasPremium);
    }

    [Fact]
    public void DemonstrationEditionSetsTheEditionAndTellsListeners()
    {
        var manager = new LicenseManager();
        int changes = 0;
        manager.LicenseChanged += (_, _) => changes++;

        manager.SetDemonstrationEdition(DemonstrationEdition.EXT);

        Assert.Equal(Edition.NEAT | Edition.EXT, manager.Edition);
        Assert.Equal(Edition.EXT, manager.GetCurrentMaxEdition());
        Assert.Equal("NEAT | EXT", manager.EditionPackageToString());
        Assert.Equal(1, changes);

        manager.SetDemonstrationEdition(DemonstrationEdition.EXT);
        Assert.Equal(1, changes);
    }
}
