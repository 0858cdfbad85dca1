using System.Diagnostics;
using System.IO.Compression;
using Tools;
using Xunit;

namespace Aura.Tests;

// The firmware update over a serial port, against the printer stand-in on a pseudo-terminal
// and the babeldue.exe stand-in beside the program. A pseudo-terminal has no DTR/RTS lines, so
// FirmIt runs in a child process (this assembly's Main) with stubs/Devices/serial_lines.so preloaded.
public class FirmwareTests
{
    private static string MakeFirmwareZip(bool withVersion, int displayBytes)
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
        using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
        if (withVersion)
        {
            using var writer = new StreamWriter(zip.CreateEntry("Version.txt").Open());
            writer.Write("MKA-2\n2.1.7\n");
        }

        using (Stream firmware = zip.CreateEntry("mka.bin").Open())
        {
            firmware.Write(new byte[1000].Select((_, i) => (byte)i).ToArray());
        }

        using (Stream display = zip.CreateEntry("MKA.tft").Open())
        {
            display.Write(new byte[displayBytes].Select((_, i) => (byte)(i * 7)).ToArray());
        }

        return path;
    }

    private static string Run(string file, string arguments, string preload = null)
    {
        var info = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
        if (preload != null)
        {
            info.Environment["LD_PRELOAD"] = preload;
        }

        using Process process = Process.Start(info);
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    // FirmIt(port, zip) in a child process; returns its answer line and the printer's log
    private static (string Result, string PrinterLog) FirmItOnPrinterStandIn(string zip, bool devMode)
    {
        string shim = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".so");
        Run("gcc", $"-shared -fPIC -o \"{shim}\" \"{Path.Combine(AppContext.BaseDirectory, "serial_lines.c")}\" -ldl");
        var printer = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(AppContext.BaseDirectory, "printer_standin.py")}\"")
        {
            RedirectStandardOutput = true,
        });
        string port = printer.StandardOutput.ReadLine();

        string result = Run("dotnet", $"\"{typeof(FirmwareTests).Assembly.Location}\" firmit {port} \"{zip}\" {devMode}", shim);

        printer.Kill();
        return (result, printer.StandardOutput.ReadToEnd());
    }

    [Fact]
    public void FirmItFlashesThePrinterAndSendsTheDisplayFileInPackets()
    {
        (string result, string log) = FirmItOnPrinterStandIn(MakeFirmwareZip(withVersion: true, displayBytes: 300), devMode: false);

        Assert.True(result.Contains("babeldue: flashed 1000 bytes") && result.Contains("SUCCESS"), result + log);
        Assert.Contains("PRINTER_READY PRINTER_MODEL_VERIFIED FIRMWARE_VERIFIED DISPLAY_READY DISPLAY_UPDATED EEPROM_UPDATED", result);
        Assert.Contains("got '\\x1b_mka_version?'", log);
        Assert.Contains("got 'TalretoBoot2Prod'", log);
        Assert.Contains("got 'TalretoTFTUpload=300'", log);
        Assert.Equal(new[] { "display packet 128", "display packet 128", "display packet 44" },
            log.Split('\n').Where(l => l.StartsWith("display packet")).ToArray());
    }

    [Fact]
    public void FirmItRefusesAnArchiveWithoutVersionInfo()
    {
        (string result, _) = FirmItOnPrinterStandIn(MakeFirmwareZip(withVersion: false, displayBytes: 10), devMode: true);

        Assert.StartsWith(nameof(FirmwarerCode.FIRMWARE_FILE_INCORRECT), result);
    }

    // the child process: "firmit <port> <zip> <devMode>" prints the code, the message and the statuses
    public static int Main(string[] args)
    {
        if (args.Length == 4 && args[0] == "firmit")
        {
            var firmwarer = new ComposerFirmwarerObsolete();
            var statuses = new List<FirmwarerStatus>();
            firmwarer.Updated += (_, status) => statuses.Add(status);
            (FirmwarerCode code, string message) = firmwarer.FirmIt(args[1], args[2], bool.Parse(args[3]));
            Console.WriteLine($"{code} {message}\n{string.Join(" ", statuses)}");
        }

        return 0;
    }
}
