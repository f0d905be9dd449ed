// Uses the library as a caller would: RemoteGMSPluginExample.exe [host [acquisitionPort diagnosticsPort integratedImagePort]]
using System;
using System.IO;
using System.Linq;
using BraroTec.DigitalMicrograph.Plugin;
using RenlaVan.Proxies;

namespace RenlaVan.Examples.RemoteGMSPlugin
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Without arguments, the host is localhost and every port is null.
            var hostName = args.Length > 0 ? args[0] : "localhost";
            // Arguments after the host become ports, and three nulls are appended so indices 0 to
            // 2 always exist; "host 9000" gives [9000, null, null, null]. A port that is not a
            // number makes int.Parse throw.
            var ports = args.Skip(1).Select(int.Parse).Select(port => (int?)port).Concat(new int?[3]).ToArray();

            // The using block disposes the plugin on every way out, including the early return
            // after a failed connect.
            using (var plugin = new RenlaVan.Proxies.RemoteGMSPlugin())
            {
                if (!plugin.Connect(hostName, ports[0], ports[1], ports[2]))
                {
                    Console.WriteLine($"Could not connect to the remote GMS plugin on {hostName}.");
                    // The exit code is 1 when Connect fails and 0 after a full run.
                    return 1;
                }

                for (var i = 0; i < plugin.CameraCount; i++)
                {
                    Console.WriteLine($"Camera {i}: {plugin.GetCameraName(i)} at {plugin.GetCameraLocation(i)}, " +
                                      $"pixel size {plugin.GetCameraPixelSizeX(i)} x {plugin.GetCameraPixelSizeY(i)}");
                }

                plugin.SelectCamera(0);
                plugin.ExposureTime = 2;
                plugin.BinningX = 2;
                plugin.BinningY = 2;
                // The arguments follow the contract's order of top, left, bottom and right.
                plugin.SetReadoutArea(0, 0, 1024, 2048);

                // The handlers are attached before Acquire, so they are in place for its events.
                plugin.EventExposureFinished += value => Console.WriteLine($"Exposure {value} finished");
                plugin.EventAcquisitionFinished += value => Console.WriteLine($"Acquisition {value} finished");
                plugin.EventStorageFinished += value => Console.WriteLine($"Storage {value} finished");

                plugin.Acquire();
                // The result properties are read only after Acquire has returned.
                Console.WriteLine($"Result: {plugin.AcquisitionResultWidth} x {plugin.AcquisitionResultHeight}, " +
                                  $"{plugin.AcquisitionResultPixelFormat}, dose rate {plugin.AcquisitionResultDoseRate}");

                plugin.FractionExposureTime = 0.25;
                plugin.StoragePath = Path.GetTempPath();
                plugin.StorageFilename = "movie";
                plugin.StorageFileFormat = FractionsFileFormat.FractionsFileFormat_MRC_STACK;
                // The fraction and storage settings are all set before this call, and the fraction
                // count is read after it.
                plugin.AcquireWithFractions();
                Console.WriteLine($"Fractions: {plugin.AcquisitionResultNumberOfFractions}");

                // Only the length of the returned array is printed.
                Console.WriteLine($"Integrated image: {plugin.GetIntegratedImage().Length} bytes");
                Console.WriteLine($"Plugin version {plugin.PluginVersion}, DigitalMicrograph version {plugin.DigitalMicrographVersion}");
                plugin.PrintResult("Hello from the remote GMS plugin example");

                // Disconnect is called explicitly before the using block disposes the plugin.
                plugin.Disconnect();
            }

            return 0;
        }
    }
}
