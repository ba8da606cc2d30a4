extern alias lgpl;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using lgpl::System.util;
using T = lgpl::iTextSharp.text;
using P = lgpl::iTextSharp.text.pdf;

namespace zaldeZo.Tests
{
    /// <summary>Ficheros de prueba hechos para cada test y lectura de lo que generan.</summary>
    internal static class Ayuda
    {
        internal static string Carpeta()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "zaldeZo-" + Path.GetRandomFileName());
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        /// <summary>Un PDF con una página por texto y, si se pide, un marcador a cada página.</summary>
        internal static string CreaPdf(string ruta, bool marcadores, params string[] paginas)
        {
            var documento = new T.Document();
            var escritor = P.PdfWriter.GetInstance(documento, new FileStream(ruta, FileMode.Create));
            documento.Open();
            var lista = new List<INullValueDictionary<string, object>>();
            for (int i = 0; i < paginas.Length; i++)
            {
                if (i > 0) documento.NewPage();
                documento.Add(new T.Paragraph(paginas[i]));
                lista.Add(new NullValueDictionary<string, object> { ["Title"] = "Marca " + paginas[i], ["Action"] = "GoTo", ["Page"] = (i + 1) + " Fit" });
            }
            if (marcadores) escritor.Outlines = lista;
            documento.Close();
            return ruta;
        }

        /// <summary>Un formulario de una página con los campos de texto Nombre y Ciudad.</summary>
        internal static string CreaFormulario(string ruta)
        {
            var documento = new T.Document();
            var escritor = P.PdfWriter.GetInstance(documento, new FileStream(ruta, FileMode.Create));
            documento.Open();
            documento.Add(new T.Paragraph("Formulario"));
            int y = 700;
            foreach (var nombre in new[] { "Nombre", "Ciudad" })
            {
                escritor.AddAnnotation(new P.TextField(escritor, new T.Rectangle(100, y, 400, y + 20), nombre).GetTextField());
                y -= 40;
            }
            documento.Close();
            return ruta;
        }

        /// <summary>Tres registros con Nombre y Ciudad.</summary>
        internal static System.Data.DataTable Tabla()
        {
            var tabla = new System.Data.DataTable();
            tabla.Columns.Add("Nombre");
            tabla.Columns.Add("Ciudad");
            tabla.Rows.Add("Ana", "Soria");
            tabla.Rows.Add("Luis", "Lugo");
            tabla.Rows.Add("Eva", "Jaca");
            return tabla;
        }

        internal static P.PdfReader Lee(string ruta) => new P.PdfReader(ruta);

        internal static string Ejecuta(string programa, string argumentos)
        {
            var inicio = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var proceso = Process.Start(inicio))
            {
                string salida = proceso.StandardOutput.ReadToEnd();
                proceso.WaitForExit();
                return salida;
            }
        }

        /// <summary>El texto de un PDF, por pdftotext.</summary>
        internal static string Texto(string pdf) => Ejecuta("pdftotext", "-layout \"" + pdf + "\" -");

        internal static string Texto(byte[] pdf, string carpeta)
        {
            string ruta = Path.Combine(carpeta, Path.GetRandomFileName() + ".pdf");
            File.WriteAllBytes(ruta, pdf);
            return Texto(ruta);
        }

        /// <summary>Lo que un llamador lee del flujo, desde su posición.</summary>
        internal static byte[] Bytes(Stream flujo) => new BinaryReader(flujo).ReadBytes((int)flujo.Length);

        /// <summary>Un zip con las entradas dadas (nombre, contenido).</summary>
        internal static byte[] Zip(params string[] entradas)
        {
            var flujo = new MemoryStream();
            using (var zip = new System.IO.Compression.ZipArchive(flujo, System.IO.Compression.ZipArchiveMode.Create, true))
                for (int i = 0; i < entradas.Length; i += 2)
                    using (var escritor = new StreamWriter(zip.CreateEntry(entradas[i]).Open()))
                        escritor.Write(entradas[i + 1]);
            return flujo.ToArray();
        }

        internal const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>Un DOCX mínimo con los párrafos dados (XML de w:p).</summary>
        internal static byte[] Docx(string parrafos) => Zip(
            "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
            "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
            "word/document.xml", "<w:document xmlns:w=\"" + W + "\"><w:body>" + parrafos + "<w:sectPr/></w:body></w:document>");

        /// <summary>Un ODT mínimo con un párrafo.</summary>
        internal static byte[] Odt(string texto) => Zip(
            "mimetype", "application/vnd.oasis.opendocument.text",
            "META-INF/manifest.xml", "<manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\"><manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/><manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/></manifest:manifest>",
            "content.xml", "<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" office:version=\"1.2\"><office:body><office:text><text:p>" + texto + "</text:p></office:text></office:body></office:document-content>");
    }
}
