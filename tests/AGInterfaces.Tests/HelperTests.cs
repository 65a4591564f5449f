/*
 * Checks the helpers: OPC's control file, which lists imported shapefiles relative to the data
 * folder, and its OpenEXE mode check; JD_Fix_Corrupted_GS3, which finds .fdl files that are not
 * well-formed XML under GS3/Documentation and deletes their folders; and a Field round trip
 * through Serializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AGInterfaces.Models;
using Tecgraf.FieldData;
using Xunit;
using static AGInterfaces.Tests.Arquivos;

namespace AGInterfaces.Tests
{
    /// <summary>OPC, the GS3 repair and the serializer.</summary>
    public class HelperTests
    {
        /// <summary>
        /// Points both statics at a fresh temp folder, so the tests share no control file. The
        /// tests below expect controlFile to sit inside that data folder.
        /// </summary>
        private static string PastaDeDados()
        {
            Tecgraf.Utils.Utils._DataFolder = NovaPasta();
            OPC.controlFile = Path.Combine(Tecgraf.Utils.Utils._DataFolder, "OPC.txt");
            return Tecgraf.Utils.Utils._DataFolder;
        }

        [Fact]
        public void OpcGetImportedSHPs_ReadsEachLineRelativeToTheDataFolder()
        {
            string dados = PastaDeDados();
            File.WriteAllLines(OPC.controlFile, new[] { "a.shp", Path.Combine("sub", "b.shp") });

            // Each line is joined to the data folder, in file order.
            Assert.Equal(new[] { Path.Combine(dados, "a.shp"), Path.Combine(dados, "sub", "b.shp") }, OPC.GetImportedSHPs());
        }

        [Fact]
        public void OpcOpenEXE_RefusesOtherModes_AndOnReadRemovesTheControlFileFirst()
        {
            PastaDeDados();
            File.WriteAllText(OPC.controlFile, "velho.shp");

            // "x" is not an accepted mode: it returns -1 and the control file stays. "R" also
            // gives -1, but the file is gone, so reading removes it first.
            Assert.Equal(-1, OPC.OpenEXE("x"));
            Assert.True(File.Exists(OPC.controlFile));
            Assert.Equal(-1, OPC.OpenEXE("R"));
            Assert.False(File.Exists(OPC.controlFile));
        }

        [Fact]
        public void JdFixCorruptedGS3_FindsOnlyTheBrokenFdl_AndDeletesOnlyItsFolder()
        {
            string pasta = NovaPasta();
            string documentacao = Path.Combine(pasta, "GS3", "Documentation");
            // The unclosed tags make this file not well-formed XML. The second file is well formed
            // and must survive.
            string quebrado = Grava(Path.Combine(documentacao, "Talhao1", "a.fdl"), "<fdl><campo>");
            string bom = Grava(Path.Combine(documentacao, "Talhao2", "b.fdl"), "<fdl><campo/></fdl>");

            var lista = JD_Fix_Corrupted_GS3.SearchCorruptedFdlFiles(pasta);
            JD_Fix_Corrupted_GS3.DeleteFoldersWithFiles(lista);

            Assert.Equal(quebrado, Assert.Single(lista));
            Assert.False(Directory.Exists(Path.GetDirectoryName(quebrado)));
            Assert.True(File.Exists(bom));
        }

        [Fact]
        public void Serializer_WritesAFieldAndReadsItBack()
        {
            var campo = new Field { FieldName = "T" };
            campo.Boundaries.Add(new Boundary { Points = new List<Point> { new Point(1, 2), new Point(3, 4, 5) } });
            var serializer = new Serializer();

            var lido = serializer.Deserialize<Field>(serializer.Serialize(campo));

            Assert.Equal("T", lido.FieldName);
            // Point(1, 2) has Z 0, so X, Y, Z flattened over both points give 1, 2, 0, 3, 4, 5.
            Assert.Equal(new[] { 1.0, 2, 0, 3, 4, 5 }, Assert.Single(lido.Boundaries).Points.SelectMany(p => new[] { p.X, p.Y, p.Z }));
        }
    }
}
