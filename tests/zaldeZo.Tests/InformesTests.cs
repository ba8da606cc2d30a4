using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using Xunit;

namespace zaldeZo.Tests
{
    public class InformesTests
    {
        private readonly string carpeta = Ayuda.Carpeta();

        private static string Etiqueta(string campo) => "<Item ControlType=\"XRLabel\"><DataBindings><Item1 PropertyName=\"Text\" DataMember=\"" + campo + "\" /></DataBindings></Item>";

        private static byte[] Diseño(bool conFecha) => Encoding.UTF8.GetBytes(
            "<XtraReportsLayoutSerializer ControlType=\"DevExpress.XtraReports.UI.XtraReport\" Name=\"Clientes\">"
            + (conFecha ? "<Parameters><Item1 Name=\"Fecha\" /></Parameters>" : "")
            + "<Bands><Item1 ControlType=\"TopMarginBand\" /><Item2 ControlType=\"ReportHeaderBand\"><Controls><Item1 ControlType=\"XRLabel\" Text=\"Listado de clientes\" />"
            + (conFecha ? Etiqueta("Parameters.Fecha") : "") + "</Controls></Item2>"
            + "<Item3 ControlType=\"DetailBand\"><Controls>" + Etiqueta("Nombre") + Etiqueta("Ciudad") + "</Controls></Item3>"
            + "<Item4 ControlType=\"ReportFooterBand\"><Controls><Item1 ControlType=\"XRLabel\" Text=\"Fin\" /></Controls></Item4></Bands></XtraReportsLayoutSerializer>");

        private static string Palabras(string texto) => string.Join(" ", texto.Split(new[] { ' ', ',', '\r', '\n', '\f' }, StringSplitOptions.RemoveEmptyEntries));

        private static string Hoja(string fichero)
        {
            using (var flujo = File.OpenRead(fichero))
                return Palabras(string.Join(" ", WorkbookFactory.Create(flujo).GetSheetAt(0).Cast<IRow>().SelectMany(f => f.Cells).Select(c => c.StringCellValue)));
        }

        [Fact]
        public void Exportar_PdfXlsXlsxYCsvConCabeceraRegistrosEnOrdenYFecha()
        {
            var d = Diseño(true);
            string pdf = Path.Combine(carpeta, "i.pdf"), xls = Path.Combine(carpeta, "i.xls"), xlsx = Path.Combine(carpeta, "i.xlsx"), csv = Path.Combine(carpeta, "i.csv");
            XtraReport.ExportarAPDF(d, Ayuda.Tabla(), pdf);
            XtraReport.ExportarAxls(d, Ayuda.Tabla(), xls);
            XtraReport.ExportarAxlsx(d, Ayuda.Tabla(), xlsx);
            XtraReport.ExportarAcsv(d, Ayuda.Tabla(), csv);
            var salidas = new[] { Ayuda.Texto(pdf), Ayuda.Texto(Ayuda.Bytes(XtraReport.ExportarAPDF(d, Ayuda.Tabla())), carpeta), File.ReadAllText(csv) }.Select(Palabras)
                .Concat(new[] { Hoja(xls), Hoja(xlsx) });
            foreach (var salida in salidas)
                Assert.Matches("^Listado de clientes " + Regex.Escape(DateTime.Today.ToShortDateString()) + " .* Ana Soria Luis Lugo Eva Jaca Fin$", salida);
        }

        [Fact]
        public void ExportarAcsv_SinParametroFechaYConUnaListaDeDatos()
        {
            string csv = Path.Combine(carpeta, "i.csv");
            XtraReport.ExportarAcsv(Diseño(false), new[] { new { Nombre = "Ana", Ciudad = "Soria, Castilla" } }.ToList(), csv);
            Assert.Equal(new[] { "Listado de clientes", "Ana,\"Soria, Castilla\"", "Fin" }, File.ReadAllLines(csv));
        }
    }
}
