// Stand-in for DevExpress.XtraReports (XtraReport, Parameter), commercial and served by no registry.
// Not a report engine: it reads a .repx layout's bands and labels and lays them out as rows, a label a cell;
// ExportToPdf hands the rows on to iTextSharp.LGPLv2.Core, ExportToXls/ExportToXlsx to NPOI.
extern alias lgpl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DevExpress.XtraReports.Parameters;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using T = lgpl::iTextSharp.text;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
    }
}

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : IDisposable
    {
        private XElement diseño;
        private List<List<string>> filas = new List<List<string>>();

        public List<Parameter> Parameters { get; } = new List<Parameter>();
        public object DataSource { get; set; }

        /// <summary>Lee el diseño .repx desde el principio del flujo.</summary>
        public static XtraReport FromStream(Stream flujo, bool cargarEstado)
        {
            flujo.Seek(0, SeekOrigin.Begin);
            var informe = new XtraReport { diseño = XDocument.Load(flujo).Root };
            foreach (var p in Items(informe.diseño.Element("Parameters")))
                informe.Parameters.Add(new Parameter { Name = (string)p.Attribute("Name") });
            return informe;
        }

        /// <summary>Cabeceras una vez, la banda de detalle una vez por registro y pies una vez.</summary>
        public void CreateDocument()
        {
            filas = new List<List<string>>();
            foreach (var banda in Items(diseño.Element("Bands")))
            {
                var etiquetas = Items(banda.Element("Controls")).Where(c => (string)c.Attribute("ControlType") == "XRLabel").ToList();
                if (etiquetas.Count == 0) continue;
                var registros = (string)banda.Attribute("ControlType") == "DetailBand" ? Registros() : new object[] { null };
                foreach (var registro in registros)
                    filas.Add(etiquetas.Select(e => Valor(e, registro)).ToList());
            }
        }

        private static IEnumerable<XElement> Items(XElement padre)
            => padre == null ? Enumerable.Empty<XElement>() : padre.Elements().Where(e => e.Name.LocalName.StartsWith("Item"));

        private IEnumerable<object> Registros()
        {
            if (DataSource is DataTable tabla) return tabla.Rows.Cast<object>();
            return DataSource is IEnumerable lista ? lista.Cast<object>() : Enumerable.Empty<object>();
        }

        private string Valor(XElement etiqueta, object registro)
        {
            string campo = Items(etiqueta.Element("DataBindings")).Select(b => (string)b.Attribute("DataMember")).FirstOrDefault();
            if (campo == null) return (string)etiqueta.Attribute("Text") ?? "";
            if (campo.StartsWith("Parameters."))
                return Convert.ToString(Parameters.FirstOrDefault(p => p.Name == campo.Substring(11))?.Value);
            if (registro is DataRow fila) return Convert.ToString(fila[campo]);
            return registro == null ? "" : Convert.ToString(TypeDescriptor.GetProperties(registro)[campo]?.GetValue(registro));
        }

        public void ExportToPdf(string fichero)
        {
            using (var flujo = new FileStream(fichero, FileMode.Create))
                ExportToPdf(flujo);
        }

        public void ExportToPdf(Stream flujo)
        {
            var documento = new T.Document();
            var escritor = lgpl::iTextSharp.text.pdf.PdfWriter.GetInstance(documento, flujo);
            escritor.CloseStream = false;
            documento.Open();
            foreach (var fila in filas)
            {
                var tabla = new lgpl::iTextSharp.text.pdf.PdfPTable(fila.Count) { WidthPercentage = 100 };
                foreach (var celda in fila) tabla.AddCell(new T.Phrase(celda));
                documento.Add(tabla);
            }
            documento.Close();
        }

        public void ExportToCsv(string fichero)
            => File.WriteAllLines(fichero, filas.Select(f => string.Join(",", f.Select(c => c.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? c : "\"" + c.Replace("\"", "\"\"") + "\""))), Encoding.UTF8);

        public void ExportToXls(string fichero) => ExportaHoja(new HSSFWorkbook(), fichero);

        public void ExportToXlsx(string fichero) => ExportaHoja(new XSSFWorkbook(), fichero);

        private void ExportaHoja(IWorkbook libro, string fichero)
        {
            var hoja = libro.CreateSheet("Hoja1");
            for (int i = 0; i < filas.Count; i++)
            {
                var fila = hoja.CreateRow(i);
                for (int j = 0; j < filas[i].Count; j++) fila.CreateCell(j).SetCellValue(filas[i][j]);
            }
            using (var flujo = new FileStream(fichero, FileMode.Create)) libro.Write(flujo);
        }

        public void Dispose() { }
    }
}
