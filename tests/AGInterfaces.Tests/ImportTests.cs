/*
 * Drives the IMPORT dialog the way its buttons do. Each test builds the dialog for one brand
 * (source EPSG 4326, target 32723), loads a folder into its tree, checks each file node, picks a
 * thinning percent and calls Importa. Inputs go into fresh temp folders, and the tests assert on
 * the returned Featuresets, the tree and static flags. Shapefile, GeoJSON, Verion log, Fendt zip
 * and Trimble card inputs are expected to come out projected into UTM zone 23 south. The KML and
 * no-licence tests cover refusals.
 */
using System;
using Color = System.Drawing.Color;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tecgraf.GeoAPI;
using Xunit;
using static AGInterfaces.Tests.Arquivos;

namespace AGInterfaces.Tests
{
    /// <summary>Each import path as the dialog's buttons run it: fill the tree, check, import.</summary>
    public class ImportTests
    {
        /// <summary>
        /// Licensing.authorized is set after construction, and each test may change it again before
        /// importing.
        /// </summary>
        private static IMPORT Abre(Brands.Name marca, string pasta, string percent = "100")
        {
            var dialogo = new IMPORT(marca, 4326, 32723, "");
            Licensing.authorized = true;
            // Reading Handle creates the tree's window, since the dialog is never shown.
            _ = dialogo.tree.Handle;
            dialogo.CarregaPasta(pasta);
            // Top-level nodes group the files, and their children are the file nodes that get
            // checked.
            foreach (TreeNode arquivo in dialogo.tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()))
                arquivo.Checked = true;
            // The percent is given as the combo box item's text.
            dialogo.cbPercent.SelectedItem = percent;
            return dialogo;
        }

        private static string Valor(Feature feicao, string nome)
        {
            return feicao.Attributes.Single(a => a.Name == nome).Value.ToString();
        }

        private static void NaZona23S(Tecgraf.FieldData.Point p)
        {
            // A loose check that the point was projected: an easting inside a UTM zone's span and
            // a southern-hemisphere northing, not degrees.
            Assert.InRange(p.X, 166000, 834000);
            Assert.InRange(p.Y, 7000000, 10000000);
        }

        [Fact]
        public void Shapefile_ThinnedTo50Percent_WithThePathAttributes()
        {
            string pasta = NovaPasta();
            // Three points numbered 1 to 3 in the file Cli/Faz/Tal.shp. The folders and file name
            // are expected to give CLIENTE, FAZENDA and TALHAO.
            Shapefile(Path.Combine(pasta, "Cli", "Faz", "Tal.shp"), -47.06, -22.90, -47.07, -22.91, -47.08, -22.92);

            var sets = Abre(Brands.Name.SHP, pasta, "50").Importa();

            var fs = Assert.Single(sets);
            Assert.Equal(32723, fs.EPSG);
            // At 50 percent, NUM 1 and 3 are kept: every second point, starting with the first.
            Assert.Equal(new[] { "1", "3" }, fs.Features.Select(f => Valor(f, "NUM")));
            Assert.Equal("Cli/Faz/Tal", string.Join("/", Valor(fs.Features[0], "CLIENTE"), Valor(fs.Features[0], "FAZENDA"), Valor(fs.Features[0], "TALHAO")));
            NaZona23S(((Point)fs.Features[0]).point);
        }

        [Fact]
        public void Shapefile_NotInLatitudeLongitude_IsRefusedAndLeftChecked()
        {
            string pasta = NovaPasta();
            // Metre values fail CS_CHECK, so nothing is imported, _CS_ALLOWED ends false and the
            // file node stays checked.
            Shapefile(Path.Combine(pasta, "utm.shp"), 500000, 7400000);
            var dialogo = Abre(Brands.Name.SHP, pasta);

            Assert.Empty(dialogo.Importa());
            Assert.False(IMPORT._CS_ALLOWED);
            Assert.True(dialogo.tree.Nodes[0].Nodes[0].Checked);
        }

        [Fact]
        public void GeoJson_IsReadAndWrittenAsShapefileIntoTheDataFolder()
        {
            string pasta = NovaPasta();
            Grava(Path.Combine(pasta, "talhao.geojson"), @"{""type"":""FeatureCollection"",""features"":[{""type"":""Feature"",""properties"":{""nome"":""T1"",""ha"":12.5},
                ""geometry"":{""type"":""Polygon"",""coordinates"":[[[-47.0,-22.9],[-47.01,-22.9],[-47.01,-22.91],[-47.0,-22.9]]]}},
                {""type"":""Feature"",""properties"":{""nome"":""T2""},""geometry"":{""type"":""Polygon"",""coordinates"":[[[-47.1,-22.9],[-47.11,-22.9],[-47.11,-22.91],[-47.1,-22.9]]]}}]}");
            Tecgraf.Utils.Utils._DataFolder = NovaPasta();
            var dialogo = Abre(Brands.Name.GEOJSON, pasta);
            // With this box checked, the import also writes a shapefile into the data folder,
            // named after the source plus its geometry type: talhao_Polygon.shp.
            dialogo.ckbGenerateSHP.Checked = true;

            var fs = Assert.Single(dialogo.Importa());

            Assert.Equal(GeometryType.Polygon, fs.GeometryType);
            Assert.Equal(32723, fs.EPSG);
            NaZona23S(((Polygon)fs.Features[0]).OuterRing[0]);
            var escrito = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(Tecgraf.Utils.Utils._DataFolder, "talhao_Polygon.shp"));
            // T2 has no "ha", which is null in the written DBF but an empty string in the returned
            // feature.
            Assert.Equal(new object[] { "T1", 12.5, "T2", null }, escrito.SelectMany(f => new[] { f.Attributes["nome"], f.Attributes["ha"] }));
            Assert.Equal("", Valor(fs.Features[1], "ha"));
        }

        [Fact]
        public void VerionLog_GivesItsPointsWithTheOtherColumns()
        {
            string pasta = NovaPasta();
            // A semicolon-separated log with a header row. Latitude and Longitude give each point,
            // and the other column becomes an attribute.
            Grava(Path.Combine(pasta, "maquina", "log.txt"), "Latitude;Longitude;Produtividade\n-22.90;-47.06;3.5\n-22.91;-47.07;4.1\n");

            var fs = Assert.Single(Abre(Brands.Name.VERION, pasta).Importa());

            Assert.Equal(2, fs.Features.Count);
            // The value stays as the text "4.1".
            Assert.Equal("4.1", Valor(fs.Features[1], "Produtividade"));
            NaZona23S(((Point)fs.Features[0]).point);
        }

        [Fact]
        public void FendtZip_IsUnzippedAndReadWithTheFileNameAttributes()
        {
            string pasta = NovaPasta(), conteudo = NovaPasta();
            // The name is split on underscores into client, farm and field. The zip is extracted
            // before it is read.
            Shapefile(Path.Combine(conteudo, "Cli_Faz_Tal.shp"), -47.06, -22.90);
            Zip(Path.Combine(pasta, "exporte.zip"), conteudo);

            var fs = Assert.Single(Abre(Brands.Name.FENDT, pasta).Importa());

            Assert.Equal("Faz", Valor(fs.Features[0], "FAZENDA"));
            NaZona23S(((Point)fs.Features[0]).point);
        }

        [Fact]
        public void TrimbleCard_ListsOnlyFieldsWithShapefiles_AndReadsTheClientFarmFieldFromThePath()
        {
            string pasta = NovaPasta();
            string dados = Path.Combine(pasta, "AgGPS", "Data");
            Shapefile(Path.Combine(dados, "Cli", "Faz", "Tal", "Bordas.shp"), -47.06, -22.90);
            // Vazio holds no shapefile, so the tree is expected to list only Cli/Faz/Tal.
            Directory.CreateDirectory(Path.Combine(dados, "Cli", "Faz", "Vazio"));

            var dialogo = Abre(Brands.Name.TRIMBLE, pasta);
            var fs = Assert.Single(dialogo.Importa());

            Assert.Equal("Cli/Faz/Tal", Assert.Single(dialogo.tree.Nodes.Cast<TreeNode>()).Text);
            Assert.Equal("Cli/Faz/Tal", string.Join("/", Valor(fs.Features[0], "CLIENTE"), Valor(fs.Features[0], "FAZENDA"), Valor(fs.Features[0], "TALHAO")));
        }

        [Fact]
        public void Kml_RefusedByItsOwnLicence_IsMarkedEmpty()
        {
            string pasta = NovaPasta();
            // A one-point KML. Per the test name, its own licence check refuses it, so nothing is
            // imported and the file node turns red.
            Grava(Path.Combine(pasta, "a.kml"), "<kml><Placemark><Point><coordinates>-47.06,-22.90,0</coordinates></Point></Placemark></kml>");

            var dialogo = Abre(Brands.Name.KML, pasta);

            Assert.Empty(dialogo.Importa());
            Assert.True(dialogo._anyEmpty);
            Assert.Equal(Color.Red, dialogo.tree.Nodes[0].Nodes[0].ForeColor);
        }

        [Fact]
        public void WithoutTheLicence_TheImportIsRefused()
        {
            string pasta = NovaPasta();
            Shapefile(Path.Combine(pasta, "a.shp"), -47.06, -22.90);
            var dialogo = Abre(Brands.Name.SHP, pasta);
            // Set after Abre, since Abre sets it to true. Importa must then throw the very
            // LicenseProvider.exception instance, as Assert.Same checks.
            Licensing.authorized = false;

            var erro = Record.Exception(() => dialogo.Importa());

            Assert.Same(Tecgraf.Licensing.LicenseProvider.exception, erro);
        }
    }
}
