// Stand-in for the remote GMS plugin server, which runs inside DigitalMicrograph with a camera
// behind it. Usage:
//   RemoteGMSPluginServer.exe [--ports acquisition,diagnostics,integratedImage] [--dose-rate r]
//                             name,location,pixelSizeX,pixelSizeY,width,height,retractable ...
// Serves until Enter, end of input or SIGTERM.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using RenlaVan.Interfaces.WCF;

namespace RenlaVan.Stubs.RemoteGMSPluginServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var ports = new[] { WCFURI.RemoteAcquisitionPortNumber, WCFURI.RemoteDiagnosticsPortNumber, WCFURI.RemoteIntegratedImagePortNumber };
            var doseRate = 0.0;
            var cameras = new List<StandInCamera>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ports" && i + 1 < args.Length)
                {
                    ports = args[++i].Split(',').Select(int.Parse).ToArray();
                }
                else if (args[i] == "--dose-rate" && i + 1 < args.Length)
                {
                    doseRate = double.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else
                {
                    cameras.Add(StandInCamera.Parse(args[i]));
                }
            }

            using (var server = new StandInServer(cameras.ToArray(), doseRate, Console.Out, ports[0], ports[1], ports[2]))
            {
                server.Start();
                Console.WriteLine($"Stand-in remote GMS plugin server with {cameras.Count} cameras; Enter stops it.");

                var stop = new ManualResetEvent(false);
                new Thread(() =>
                {
                    Console.ReadLine();
                    stop.Set();
                }) { IsBackground = true }.Start();
                new Thread(() =>
                {
                    UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) });
                    stop.Set();
                }) { IsBackground = true }.Start();
                stop.WaitOne();
                Console.WriteLine("Shutting down.");
            }

            return 0;
        }
    }
}
