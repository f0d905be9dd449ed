// Stand-in for the remote GMS plugin server: a camera as given on the stand-in's command line.
using System;
using System.Globalization;

namespace RenlaVan.Stubs.RemoteGMSPluginServer
{
    public sealed class StandInCamera
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public double PixelSizeX { get; set; }
        public double PixelSizeY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Retractable { get; set; }
        public bool Inserted { get; set; } = true;

        /// <summary>
        /// Reads "name,location,pixelSizeX,pixelSizeY,width,height,retractable".
        /// </summary>
        public static StandInCamera Parse(string text)
        {
            var fields = text.Split(',');
            if (fields.Length != 7)
            {
                throw new FormatException($"A camera is name,location,pixelSizeX,pixelSizeY,width,height,retractable: '{text}'");
            }

            return new StandInCamera
            {
                Name = fields[0],
                Location = fields[1],
                PixelSizeX = double.Parse(fields[2], CultureInfo.InvariantCulture),
                PixelSizeY = double.Parse(fields[3], CultureInfo.InvariantCulture),
                Width = int.Parse(fields[4], CultureInfo.InvariantCulture),
                Height = int.Parse(fields[5], CultureInfo.InvariantCulture),
                Retractable = bool.Parse(fields[6]),
            };
        }
    }
}
