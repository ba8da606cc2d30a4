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
        internal static string Texto(string pdf) => Ejecuta("pdftotext", "\"" + pdf + "\" -");

        internal static string Texto(byte[] pdf, string carpeta)
        {
            string ruta = Path.Combine(carpeta, Path.GetRandomFileName() + ".pdf");
            File.WriteAllBytes(ruta, pdf);
            return Texto(ruta);
        }
    }
}
