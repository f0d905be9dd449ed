using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using BraroTec.DigitalMicrograph.Plugin;
using RenlaVan.Proxies;
using RenlaVan.Stubs.RemoteGMSPluginServer;
using Xunit;

namespace RenlaVan.Tests
{
    /// <summary>
    /// Each test connects the real facade over loopback to a stand-in server on ports of its own.
    /// </summary>
    public sealed class RemoteGMSPluginTests : IDisposable
    {
        /// <summary>
        /// Each instance adds three and keeps the new value, so the first uses 47313 to 47315 and
        /// the next 47316 to 47318, and tests that run at once never share a port.
        /// </summary>
        private static int NextPortNumber = 47310;
        private static readonly TimeSpan Bound = TimeSpan.FromSeconds(5);

        private readonly int PortNumber = Interlocked.Add(ref NextPortNumber, 3);
        private readonly StringWriter Log = new StringWriter();
        private readonly StandInServer Server;
        private readonly RemoteGMSPlugin Plugin = new RemoteGMSPlugin();

        public RemoteGMSPluginTests()
        {
            // Camera 0 is 2000 wide, 1000 high and retractable, and camera 1 is 100 × 60 and not
            // retractable.
            Server = new StandInServer(new[]
                                       {
                                           StandInCamera.Parse("K3,Below the screen,5,5.5,2000,1000,true"),
                                           StandInCamera.Parse("OneView,Above the screen,15,15,100,60,false"),
                                       },
                                       1.5, Log, PortNumber, PortNumber + 1, PortNumber + 2);
            Server.Start();
        }

        public void Dispose()
        {
            // The plugin goes first, so the ShuttingDown and the closed hosts from the server's
            // stop reach no plugin that is still listening.
            Plugin.Dispose();
            Server.Dispose();
        }

        private bool Connect() => Plugin.Connect("localhost", PortNumber, PortNumber + 1, PortNumber + 2);

        [Fact]
        public void Connect_HoldsTheConnection_AndReturnsFalseWhereNothingListens()
        {
            Assert.True(Connect());
            Assert.True(Plugin.IsConnected);

            using var absent = new RemoteGMSPlugin();
            Assert.False(absent.Connect("localhost", PortNumber + 900, PortNumber + 901, PortNumber + 902));
            Assert.False(absent.IsConnected);
        }

        [Fact]
        public void Disconnect_ClearsIsConnected_AndIsSafeBeforeConnect()
        {
            using var neverConnected = new RemoteGMSPlugin();
            neverConnected.Disconnect();

            Assert.True(Connect());
            Plugin.Disconnect();
            Assert.False(Plugin.IsConnected);
        }

        [Fact]
        public void Watchdog_ReportsTheLostServer_AndItsReturnWithCallsOnFreshChannels()
        {
            var reports = new BlockingCollection<string>();
            Plugin.Disconnected += reason => reports.Add(reason);
            Plugin.Reconnected += () => reports.Add("Reconnected");
            Assert.True(Connect());
            Assert.Equal(2, Plugin.CameraCount);
            var bound = Plugin.WatchdogInterval + Plugin.WatchdogInterval;

            // Stop sends ShuttingDown, aborts the sessions and closes the hosts, so the next
            // watchdog ping fails.
            Server.Stop();
            Assert.True(reports.TryTake(out var reason, bound));
            Assert.Equal("Can not Ping RemoteAcquisitionProxy", reason);
            Assert.False(Plugin.IsConnected);

            // Start opens new hosts on the same ports for the same service objects, so the cameras
            // and the log are kept.
            Server.Start();
            Assert.True(reports.TryTake(out var reconnected, bound));
            Assert.Equal("Reconnected", reconnected);
            Assert.True(Plugin.IsConnected);
            // Both calls must finish within Bound, which requires the plugin to use channels to
            // the new hosts.
            var call = Stopwatch.StartNew();
            Assert.Equal(2, Plugin.CameraCount);
            Plugin.PrintDebug("again");
            Assert.Contains("Debug: again", Log.ToString());
            Assert.True(call.Elapsed < Bound);
        }

        [Fact]
        public void Cameras_AreListed_Selected_Inserted_AndRetracted_AndAnIndexOutOfRangeThrows()
        {
            Assert.True(Connect());
            Assert.Equal(2, Plugin.CameraCount);
            Assert.Equal("OneView", Plugin.GetCameraName(1));
            Assert.Equal("Below the screen", Plugin.GetCameraLocation(0));
            Assert.Equal(5, Plugin.GetCameraPixelSizeX(0));
            Assert.Equal(5.5, Plugin.GetCameraPixelSizeY(0));

            Plugin.SelectCamera(1);
            Assert.Equal(1, Plugin.SelectedCamera);

            Assert.True(Plugin.IsCameraRetractable(0));
            Assert.False(Plugin.IsCameraRetractable(1));
            Plugin.RetractCamera(0);
            Assert.False(Plugin.IsCameraInserted(0));
            Plugin.InsertCamera(0);
            Assert.True(Plugin.IsCameraInserted(0));

            // Index 2 is past both cameras. The FaultException reaches the caller, and the next
            // call shows that the connection still serves.
            Assert.Throws<FaultException>(() => Plugin.GetCameraName(2));
            Assert.Equal("K3", Plugin.GetCameraName(0));
        }

        [Fact]
        public void AcquisitionSettings_ReadBackAsSet_AndShapeTheResult()
        {
            Assert.True(Connect());
            Plugin.ExposureTime = 0.5;
            Plugin.BinningX = 2;
            Plugin.BinningY = 4;
            Plugin.SetReadoutArea(100, 200, 900, 1800);
            Plugin.ProcessingOption = AcquisitionProcessingOption.AcquisitionProcessingOption_Unprocessed;
            Plugin.UsePackedData = true;
            Assert.Equal(0.5, Plugin.ExposureTime);
            Assert.Equal(2, Plugin.BinningX);
            Assert.Equal(4, Plugin.BinningY);
            Assert.Equal(AcquisitionProcessingOption.AcquisitionProcessingOption_Unprocessed, Plugin.ProcessingOption);
            Assert.True(Plugin.UsePackedData);

            // With the area 100, 200 to 900, 1800 and binning 2 × 4, the result is (1800 − 200) /
            // 2 = 800 wide and (900 − 100) / 4 = 200 high, and Unprocessed gives UInt16.
            Plugin.Acquire();
            Assert.Equal(800, Plugin.AcquisitionResultWidth);
            Assert.Equal(200, Plugin.AcquisitionResultHeight);
            Assert.Equal(PixelFormat.PixelFormat_UInt16, Plugin.AcquisitionResultPixelFormat);

            Plugin.ResetReadoutArea();
            Plugin.ProcessingOption = AcquisitionProcessingOption.AcquisitionProcessingOption_GainNormalized;
            // With no area the whole K3 is read, giving 2000 / 2 = 1000 wide and 1000 / 4 = 250
            // high, and GainNormalized gives Float32.
            Plugin.Acquire();
            Assert.Equal(1000, Plugin.AcquisitionResultWidth);
            Assert.Equal(250, Plugin.AcquisitionResultHeight);
            Assert.Equal(PixelFormat.PixelFormat_Float32, Plugin.AcquisitionResultPixelFormat);
        }

        [Fact]
        public void MovieSettings_ReadBackAsSet_StoragePathIsValidated_AndFractionsAreCounted()
        {
            Assert.True(Connect());
            Plugin.ExposureTime = 2;
            Plugin.FractionExposureTime = 0.25;
            Plugin.ReadMode = AcquisitionReadMode.AcquisitionReadMode_Counting;
            Plugin.TransposeSetting = TransposeSetting.TransposeSetting_Rotate90FlipNone;
            Plugin.StoragePath = Path.GetTempPath();
            Plugin.StorageFilename = "movie";
            Plugin.StorageFileFormat = FractionsFileFormat.FractionsFileFormat_MULTIPAGE_TIFF_LZW;
            Plugin.StoreDarkReferenceImage = true;
            Plugin.StoreGainReferenceImage = true;
            Assert.Equal(0.25, Plugin.FractionExposureTime);
            Assert.Equal(AcquisitionReadMode.AcquisitionReadMode_Counting, Plugin.ReadMode);
            Assert.Equal(TransposeSetting.TransposeSetting_Rotate90FlipNone, Plugin.TransposeSetting);
            Assert.Equal(Path.GetTempPath(), Plugin.StoragePath);
            Assert.Equal("movie", Plugin.StorageFilename);
            Assert.Equal(FractionsFileFormat.FractionsFileFormat_MULTIPAGE_TIFF_LZW, Plugin.StorageFileFormat);
            Assert.True(Plugin.StoreDarkReferenceImage);
            Assert.True(Plugin.StoreGainReferenceImage);
            Assert.True(Plugin.ValidateStoragePath());
            Assert.True(Plugin.GetAvailableMegabytesOnStorageLocation() > 0);

            // 2 s in fractions of 0.25 s gives 8 fractions. This transpose swaps the sides of the
            // K3, so at the default binning of 1 the result is 1000 wide and 2000 high.
            Plugin.AcquireWithFractions();
            Assert.Equal(8, Plugin.AcquisitionResultNumberOfFractions);
            Assert.Equal(1000, Plugin.AcquisitionResultWidth);
            Assert.Equal(2000, Plugin.AcquisitionResultHeight);

            Plugin.StoragePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Assert.False(Plugin.ValidateStoragePath());
        }

        [Fact]
        public void Events_ReachSubscribersOnTheNotificationsThread_AndShuttingDownWhenTheServerStops()
        {
            var events = new BlockingCollection<string>();
            Plugin.EventExposureFinished += value => events.Add($"Exposure {value} {Thread.CurrentThread.Name}");
            Plugin.EventAcquisitionFinished += value => events.Add($"Acquisition {value} {Thread.CurrentThread.Name}");
            Plugin.EventStorageFinished += value => events.Add($"Storage {value} {Thread.CurrentThread.Name}");
            Plugin.EventShuttingDown += value => events.Add($"ShuttingDown {Thread.CurrentThread.Name}");
            Assert.True(Connect());

            Plugin.AcquireWithFractions();
            foreach (var expected in new[] { "Exposure 1", "Acquisition 1", "Storage 1" })
            {
                Assert.True(events.TryTake(out var received, Bound));
                Assert.Equal(expected + " RemoteAcquisitionNotificationsDispatcher", received);
            }

            Server.Stop();
            Assert.True(events.TryTake(out var shuttingDown, Bound));
            Assert.Equal("ShuttingDown RemoteAcquisitionNotificationsDispatcher", shuttingDown);
        }

        [Fact]
        public void Diagnostics_PrintOnTheServer_ReportVersions_AndKeepTheDisplayFlag()
        {
            Assert.True(Connect());
            Plugin.PrintDebug("debug message");
            Plugin.PrintResult("result message");
            Assert.Contains("Debug: debug message", Log.ToString());
            Assert.Contains("Result: result message", Log.ToString());

            Assert.Equal(Server.Diagnostics.PluginVersion, Plugin.PluginVersion);
            Assert.Equal(Server.Diagnostics.DigitalMicrographVersion, Plugin.DigitalMicrographVersion);

            Plugin.ShowAcquiredImagesInDigitalMicrograph = true;
            Assert.True(Plugin.ShowAcquiredImagesInDigitalMicrograph);
        }

        [Fact]
        public void IntegratedImage_ArrivesWhole()
        {
            Assert.True(Connect());
            // OneView is 100 × 60, and the default GainNormalized gives Float32 at 4 bytes a
            // pixel: 24000 bytes.
            Plugin.SelectCamera(1);
            Plugin.Acquire();

            var image = Plugin.GetIntegratedImage();

            Assert.Equal(100 * 60 * 4, image.Length);
            // The ramp depends only on the last result's size and format, so calling it again on
            // the server gives the same bytes.
            Assert.Equal(Server.Acquisition.MakeIntegratedImage(), image);
        }

        [Fact]
        public void Dispose_EndsEveryEventAndWatchdogNotification()
        {
            var reports = new BlockingCollection<string>();
            Plugin.EventShuttingDown += value => reports.Add("ShuttingDown");
            Plugin.Disconnected += reason => reports.Add(reason);
            Assert.True(Connect());
            Assert.Equal(2, Plugin.CameraCount);

            Plugin.Dispose();
            Server.Stop();

            // Waiting one watchdog interval plus Bound gives a watchdog that is still running time
            // to report the lost server.
            Assert.False(reports.TryTake(out _, Plugin.WatchdogInterval + Bound));
        }
    }
}
