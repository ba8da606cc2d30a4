using System;
using System.Linq;
using System.Text;
using DevExpress.XtraReports.UI;
using System.IO;

namespace zaldeZo
{
    public class XtraReport
    {

        public static void ExportarAPDF(byte[] Plantilla,object Datos,string FicheroPDF)
        {
            string archivo = Encoding.UTF8.GetString(Plantilla);
            DevExpress.XtraReports.UI.XtraReport informe;
            using (StreamWriter oMem = new System.IO.StreamWriter(new MemoryStream()))
            {
                oMem.Write(archivo);
                oMem.Flush();
                informe = DevExpress.XtraReports.UI.XtraReport.FromStream(oMem.BaseStream, true);
            }
            try
            {
                var parametrosFecha = from DevExpress.XtraReports.Parameters.Parameter p in informe.Parameters
                              where p.Name == "Fecha"
                              select p;
                var Parametro = parametrosFecha.First();
                Parametro.Value = DateTime.Now;
                Parametro.Visible = false;
            }
            catch (Exception)
            {
            }
            informe.DataSource = Datos;
            informe.CreateDocument();
            informe.ExportToPdf(FicheroPDF);
            informe.Dispose();
        }
        public static void ExportarAxls(byte[] Plantilla, object Datos, string Ficheroxls)
        {
            string archivo = Encoding.UTF8.GetString(Plantilla);
            DevExpress.XtraReports.UI.XtraReport informe;
            using (StreamWriter oMem = new System.IO.StreamWriter(new MemoryStream()))
            {
                oMem.Write(archivo);
                oMem.Flush();
                informe = DevExpress.XtraReports.UI.XtraReport.FromStream(oMem.BaseStream, true);
            }
            
            try
            {
                var parametrosFecha = from DevExpress.XtraReports.Parameters.Parameter p in informe.Parameters
                         where p.Name == "Fecha"
                         select p;
                var Parametro = parametrosFecha.First();
                Parametro.Value = DateTime.Now;
                Parametro.Visible = false;
            }
            catch (Exception)
            {
            }

            informe.DataSource = Datos;
            informe.CreateDocument();
            informe.ExportToXls(Ficheroxls);
            informe.Dispose();
        }
        public static void ExportarAxlsx(byte[] Plantilla, object Datos, string Ficheroxlsx)
        {
            string archivo = Encoding.UTF8.GetString(Plantilla);
            DevExpress.XtraReports.UI.XtraReport informe;
            using (StreamWriter oMem = new System.IO.StreamWriter(new MemoryStream()))
            {
                oMem.Write(archivo);
                oMem.Flush();
                informe = DevExpress.XtraReports.UI.XtraReport.FromStream(oMem.BaseStream, true);
            }
            try
            {
                var parametrosFecha = from DevExpress.XtraReports.Parameters.Parameter p in informe.Parameters
                         where p.Name == "Fecha"
                         select p;
                var Parametro = parametrosFecha.First();
                Parametro.Value = DateTime.Now;
                Parametro.Visible = false;
            }
            catch (Exception)
            {
            }

            informe.DataSource = Datos;
            informe.CreateDocument();
            informe.ExportToXlsx(Ficheroxlsx);
            informe.Dispose();
        }
        public static void ExportarAcsv(byte[] Plantilla, object Datos, string Ficherocsv)
        {
            string archivo = Encoding.UTF8.GetString(Plantilla);
            DevExpress.XtraReports.UI.XtraReport informe;
            using (StreamWriter oMem = new System.IO.StreamWriter(new MemoryStream()))
            {
                oMem.Write(archivo);
                oMem.Flush();
                informe = DevExpress.XtraReports.UI.XtraReport.FromStream(oMem.BaseStream, true);
            }
            try
            {
                var parametrosFecha = from DevExpress.XtraReports.Parameters.Parameter p in informe.Parameters
                         where p.Name == "Fecha"
                         select p;
                var Parametro = parametrosFecha.First();
                Parametro.Value = DateTime.Now;
                Parametro.Visible = false;
            }
            catch (Exception)
            {
            }

            informe.DataSource = Datos;
            informe.CreateDocument();
            informe.ExportToCsv(Ficherocsv);
            informe.Dispose();
        }

        public static MemoryStream ExportarAPDF(byte[] Plantilla, object Datos)
        {
            string archivo = Encoding.UTF8.GetString(Plantilla);
            DevExpress.XtraReports.UI.XtraReport informe;
            using (StreamWriter oMem = new System.IO.StreamWriter(new MemoryStream()))
            {
                oMem.Write(archivo);
                oMem.Flush();
                informe = DevExpress.XtraReports.UI.XtraReport.FromStream(oMem.BaseStream, true);
            }
            try
            {
                var parametrosFecha = from DevExpress.XtraReports.Parameters.Parameter p in informe.Parameters
                         where p.Name == "Fecha"
                         select p;
                var Parametro = parametrosFecha.First();
                Parametro.Value = DateTime.Now;
                Parametro.Visible = false;
            }
            catch (Exception)
            {
            }
            informe.DataSource = Datos;
            informe.CreateDocument();
            MemoryStream Flujo = new MemoryStream();
            informe.ExportToPdf(Flujo);
            informe.Dispose();
            Flujo.Seek(0L, SeekOrigin.Begin);
            return Flujo;
        }
    }
}
