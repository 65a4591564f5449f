/*
 * Writes test inputs to disk: uniquely named temp folders, text files, point shapefiles and zip
 * archives. Each helper returns the path it wrote, so calls can nest. The assembly attribute turns
 * off parallel test runs, because the tests set static state such as the data folder, the licence
 * flag and the selected limits.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AGInterfaces.Tests
{
    /// <summary>Input files the tests make in a temp folder of their own.</summary>
    internal static class Arquivos
    {
        internal static string NovaPasta()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a folder of
            // its own.
            string pasta = Path.Combine(Path.GetTempPath(), "agi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        internal static string Grava(string arquivo, string texto)
        {
            // Parent folders are created first, since File.WriteAllText does not create them.
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
            File.WriteAllText(arquivo, texto);
            return arquivo;
        }

        /// <summary>A point shapefile, one point a (longitude, latitude) pair, numbered in NUM.</summary>
        internal static string Shapefile(string arquivo, params double[] lonLat)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
            var fabrica = new GeometryFactory();
            // Values are taken in pairs, and integer division ignores an odd trailing value. NUM
            // counts from 1, so three pairs give NUM 1, 2 and 3.
            var feicoes = Enumerable.Range(0, lonLat.Length / 2).Select(i =>
                (IFeature)new Feature(fabrica.CreatePoint(new Coordinate(lonLat[2 * i], lonLat[2 * i + 1])), new AttributesTable { { "NUM", i + 1 } }));
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(feicoes, arquivo);
            return arquivo;
        }

        internal static string Zip(string zip, string pasta)
        {
            // This overload stores the folder's contents without the folder itself, and it throws
            // if zip already exists.
            ZipFile.CreateFromDirectory(pasta, zip);
            return zip;
        }
    }
}
