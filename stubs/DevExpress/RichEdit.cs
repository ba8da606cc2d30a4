// Stand-in for DevExpress.XtraRichEdit (RichEditDocumentServer) and DevExpress.XtraPrinting.PdfExportOptions,
// commercial and served by no registry. Only the members zaldeZo calls: MailMerge rewrites the DOCX's XML itself;
// ExportToPdf hands the document on to LibreOffice (soffice --headless --convert-to pdf).
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraPrinting
{
    public class PdfExportOptions
    {
        public bool Compressed { get; set; }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum MergeMode { NewParagraph, NewSection, JoinTables }
}

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { OpenXml, OpenDocument }

    public class MailMergeOptions
    {
        public int FirstRecordIndex { get; set; }
        public int LastRecordIndex { get; set; }
        public MergeMode MergeMode { get; set; }
    }

    public class RichEditDocumentServerOptions
    {
        public class HtmlOptions { public bool EmbedImages { get; set; } }
        public class ExportOptions { public HtmlOptions Html { get; } = new HtmlOptions(); }
        public class MailMergeDataOptions
        {
            public object DataSource { get; set; }
            public bool ViewMergedData { get; set; }
            public int ActiveRecord { get; set; }
        }
        public ExportOptions Export { get; } = new ExportOptions();
        public MailMergeDataOptions MailMerge { get; } = new MailMergeDataOptions();
    }

    public class RichEditDocumentServer : IDisposable
    {
        private static readonly XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private byte[] documento;
        private DocumentFormat formato;

        public RichEditDocumentServerOptions Options { get; } = new RichEditDocumentServerOptions();

        public void LoadDocument(string fichero, DocumentFormat formatoDocumento)
        {
            documento = File.ReadAllBytes(fichero);
            formato = formatoDocumento;
        }

        public void LoadDocument(Stream flujo, DocumentFormat formatoDocumento)
        {
            var copia = new MemoryStream();
            flujo.CopyTo(copia);
            documento = copia.ToArray();
            formato = formatoDocumento;
        }

        public MailMergeOptions CreateMailMergeOptions() => new MailMergeOptions();

        /// <summary>
        /// Combina el DOCX con los registros del origen de datos: el cuerpo una vez por registro, cada uno en una
        /// sección nueva, con cada MERGEFIELD sustituido por el valor de su columna. El destino queda abierto.
        /// </summary>
        public void MailMerge(MailMergeOptions opciones, Stream destino, DocumentFormat formatoDestino)
        {
            var tabla = (DataTable)Options.MailMerge.DataSource;
            using (var origen = new ZipArchive(new MemoryStream(documento), ZipArchiveMode.Read))
            using (var salida = new ZipArchive(destino, ZipArchiveMode.Create, true))
            {
                foreach (var entrada in origen.Entries)
                {
                    using (var escritura = salida.CreateEntry(entrada.FullName).Open())
                    using (var lectura = entrada.Open())
                    {
                        if (entrada.FullName != "word/document.xml")
                        {
                            lectura.CopyTo(escritura);
                            continue;
                        }
                        var xml = XDocument.Load(lectura);
                        Combina(xml.Root.Element(w + "body"), tabla, opciones);
                        xml.Save(escritura);
                    }
                }
            }
        }

        private static void Combina(XElement cuerpo, DataTable tabla, MailMergeOptions opciones)
        {
            var seccion = cuerpo.Element(w + "sectPr");
            var plantilla = cuerpo.Elements().Where(e => e != seccion).ToList();
            foreach (var e in plantilla) e.Remove();
            int ultimo = Math.Min(opciones.LastRecordIndex, tabla.Rows.Count - 1);
            for (int i = Math.Max(opciones.FirstRecordIndex, 0); i <= ultimo; i++)
            {
                var registro = new XElement("registro", plantilla.Select(e => new XElement(e)));
                SustituyeCampos(registro, tabla.Rows[i]);
                if (i < ultimo)
                    registro.Add(new XElement(w + "p", new XElement(w + "pPr", seccion != null ? new XElement(seccion) : new XElement(w + "sectPr"))));
                if (seccion != null) seccion.AddBeforeSelf(registro.Elements());
                else cuerpo.Add(registro.Elements());
            }
        }

        private static void SustituyeCampos(XElement contenido, DataRow fila)
        {
            foreach (var simple in contenido.Descendants(w + "fldSimple").ToList())
            {
                string campo = NombreCampo((string)simple.Attribute(w + "instr"), fila);
                if (campo != null)
                    simple.ReplaceWith(Texto(simple.Descendants(w + "rPr").FirstOrDefault(), fila[campo]));
            }
            foreach (var inicio in contenido.Descendants(w + "r").Where(r => Marca(r, "begin")).ToList())
            {
                var runs = new[] { inicio }.Concat(inicio.ElementsAfterSelf(w + "r")).ToList();
                int fin = runs.FindIndex(r => Marca(r, "end"));
                if (fin < 0) continue;
                runs = runs.Take(fin + 1).ToList();
                string campo = NombreCampo(string.Concat(runs.SelectMany(r => r.Elements(w + "instrText")).Select(t => t.Value)), fila);
                if (campo == null) continue;
                var resultado = runs.SkipWhile(r => !Marca(r, "separate")).Skip(1).FirstOrDefault();
                runs[0].AddBeforeSelf(Texto(resultado?.Element(w + "rPr"), fila[campo]));
                foreach (var r in runs) r.Remove();
            }
        }

        /// <summary>Si el run lleva la marca de campo complejo de ese tipo (begin, separate, end).</summary>
        private static bool Marca(XElement run, string tipo)
            => run.Elements(w + "fldChar").Any(f => (string)f.Attribute(w + "fldCharType") == tipo);

        private static string NombreCampo(string instruccion, DataRow fila)
        {
            var partes = (instruccion ?? "").Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length < 2 || !partes[0].Equals("MERGEFIELD", StringComparison.OrdinalIgnoreCase)) return null;
            string campo = partes[1].Trim('"');
            return fila.Table.Columns.Contains(campo) ? campo : null;
        }

        private static XElement Texto(XElement formato, object valor)
            => new XElement(w + "r", formato == null ? null : new XElement(formato),
                new XElement(w + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), Convert.ToString(valor)));

        public void ExportToPdf(Stream destino) => ExportToPdf(destino, null);

        /// <summary>Convierte el documento a PDF con LibreOffice y lo escribe en el destino.</summary>
        public void ExportToPdf(Stream destino, XtraPrinting.PdfExportOptions opciones)
        {
            string carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            try
            {
                string fichero = Path.Combine(carpeta, formato == DocumentFormat.OpenDocument ? "documento.odt" : "documento.docx");
                File.WriteAllBytes(fichero, documento);
                Programa.Ejecuta("soffice", "-env:UserInstallation=file://" + Path.Combine(carpeta, "perfil")
                    + " --headless --convert-to pdf --outdir \"" + carpeta + "\" \"" + fichero + "\"");
                byte[] pdf = File.ReadAllBytes(Path.ChangeExtension(fichero, "pdf"));
                destino.Write(pdf, 0, pdf.Length);
            }
            finally
            {
                Directory.Delete(carpeta, true);
            }
        }

        public void Dispose() { }
    }

    /// <summary>Ejecuta un programa externo y espera a que termine.</summary>
    internal static class Programa
    {
        internal static void Ejecuta(string programa, string argumentos)
        {
            var inicio = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var proceso = Process.Start(inicio))
            {
                string salida = proceso.StandardOutput.ReadToEnd() + proceso.StandardError.ReadToEnd();
                proceso.WaitForExit();
                if (proceso.ExitCode != 0)
                    throw new InvalidOperationException(programa + ": " + salida);
            }
        }
    }
}
