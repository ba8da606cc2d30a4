using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraRichEdit;
using Xunit;

namespace zaldeZo.Tests
{
    public class DocumentosTests
    {
        private readonly string carpeta = Ayuda.Carpeta();

        // Un MERGEFIELD simple (Nombre) y uno complejo (Ciudad)
        private static readonly byte[] Plantilla = Ayuda.Docx(
            "<w:p><w:r><w:t xml:space=\"preserve\">Hola </w:t></w:r><w:fldSimple w:instr=\" MERGEFIELD Nombre \"><w:r><w:t>«Nombre»</w:t></w:r></w:fldSimple>"
            + "<w:r><w:t xml:space=\"preserve\"> de </w:t></w:r><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText xml:space=\"preserve\"> MERGEFIELD  Ciudad </w:instrText></w:r>"
            + "<w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:t>«Ciudad»</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r></w:p>");

        /// <summary>Los párrafos de texto del DOCX y cuántas secciones tiene.</summary>
        private static (string[] Parrafos, int Secciones) Lee(byte[] docx)
        {
            XNamespace w = Ayuda.W;
            using (var zip = new ZipArchive(new MemoryStream(docx)))
            {
                var xml = XDocument.Load(zip.GetEntry("word/document.xml").Open());
                return (xml.Descendants(w + "p").Select(p => string.Concat(p.Descendants(w + "t").Select(t => t.Value))).Where(t => t != "").ToArray(),
                    xml.Descendants(w + "sectPr").Count());
            }
        }

        private string Texto(byte[] pdf) => string.Join(" ", Ayuda.Texto(pdf, carpeta).Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries));

        [Fact]
        public void CombinaDocx_UnaSeccionPorRegistroEnDocxYTodosEnOrdenEnPdf()
        {
            var docx = Lee(Utilidades.Docx.CombinaDocx(Ayuda.Tabla(), Plantilla, false));
            Assert.Equal(new[] { "Hola Ana de Soria", "Hola Luis de Lugo", "Hola Eva de Jaca" }, docx.Parrafos);
            Assert.Equal(3, docx.Secciones);
            Assert.Equal("Hola Ana de Soria Hola Luis de Lugo Hola Eva de Jaca", Texto(Utilidades.Docx.CombinaDocx(Ayuda.Tabla(), Plantilla, true, 2)));
        }

        [Fact]
        public void CombinaDocxStreamYCombinar_CombinanEnFlujoYPorRango()
        {
            var docx = (MemoryStream)Utilidades.Docx.CombinaDocxStream(Ayuda.Tabla(), Plantilla, false);
            Assert.Equal(3, Lee(docx.ToArray()).Parrafos.Length);
            var pdf = Utilidades.Docx.CombinaDocxStream(Ayuda.Tabla(), Plantilla, true);
            Assert.Equal("Hola Ana de Soria Hola Luis de Lugo Hola Eva de Jaca", Texto(Ayuda.Bytes(pdf)));
            Stream destino = new MemoryStream();
            Utilidades.Docx.Combinar(new MemoryStream(Plantilla), Ayuda.Tabla(), ref destino, 1, 1, DocumentFormat.OpenXml);
            Assert.Equal(new[] { "Hola Luis de Lugo" }, Lee(((MemoryStream)destino).ToArray()).Parrafos);
        }

        [Fact]
        public void DocxExportarApdf_DesdeRutaYFlujo()
        {
            byte[] docx = Ayuda.Docx("<w:p><w:r><w:t>Documento Word</w:t></w:r></w:p>");
            string origen = Path.Combine(carpeta, "d.docx"), destino = Path.Combine(carpeta, "d.pdf");
            File.WriteAllBytes(origen, docx);
            Utilidades.Docx.ExportarApdf(origen, destino);
            var flujo = new MemoryStream();
            Utilidades.Docx.ExportarApdf(new MemoryStream(docx), flujo);
            foreach (var pdf in new[] { File.ReadAllBytes(destino), Ayuda.Bytes(Utilidades.Docx.ExportarApdf(new MemoryStream(docx))), flujo.ToArray() })
                Assert.Equal("Documento Word", Texto(pdf));
        }

        [Fact]
        public void OdtExportarApdf_DesdeRutaFlujoYBytes()
        {
            byte[] odt = Ayuda.Odt("Documento ODT");
            string origen = Path.Combine(carpeta, "d.odt"), destino = Path.Combine(carpeta, "d.pdf");
            File.WriteAllBytes(origen, odt);
            Utilidades.odt.ExportarApdf(origen, destino);
            var flujo = new MemoryStream();
            Utilidades.odt.ExportarApdf(new MemoryStream(odt), flujo);
            foreach (var pdf in new[] { File.ReadAllBytes(destino), Utilidades.odt.ExportarApdf(origen), Utilidades.odt.ExportarApdf(new MemoryStream(odt)), flujo.ToArray() })
                Assert.Equal("Documento ODT", Texto(pdf));
        }

        [Fact]
        public void DocumentoApdf_ConvierteOdtYDocx()
        {
            string odt = Path.Combine(carpeta, "d.odt"), destino = Path.Combine(carpeta, "d.pdf");
            File.WriteAllBytes(odt, Ayuda.Odt("Texto ODT"));
            Utilidades.Pdf.DocumentoApdf(odt, DocumentFormat.OpenDocument, destino);
            Assert.Equal("Texto ODT", Texto(File.ReadAllBytes(destino)));
            var flujo = new MemoryStream();
            Utilidades.Pdf.DocumentoApdf(new MemoryStream(Ayuda.Docx("<w:p><w:r><w:t>Texto DOCX</w:t></w:r></w:p>")), DocumentFormat.OpenXml, flujo);
            Assert.Equal("Texto DOCX", Texto(flujo.ToArray()));
        }
    }
}
