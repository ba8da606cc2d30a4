using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace zaldeZo.Tests
{
    public class UtilsPdfTests
    {
        private readonly string carpeta = Ayuda.Carpeta();

        /// <summary>Pone delante en el PATH un xdg-open que anota lo que se le pide abrir.</summary>
        private string VisorFalso()
        {
            string bin = Path.Combine(carpeta, "bin"), anotado = Path.Combine(carpeta, "abierto.txt");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + anotado + "'\n");
            Ayuda.Ejecuta("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            return anotado;
        }

        [Fact]
        public void VisualizaPdfZip_ExtraeDentroDeRutaTmpYAbreElPdf()
        {
            string zip = Path.Combine(carpeta, "docs.zip"), tmp = Path.Combine(carpeta, "tmp", "ver"), anotado = VisorFalso();
            using (var archivo = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archivo.CreateEntryFromFile(Ayuda.CreaPdf(Path.Combine(carpeta, "informe.pdf"), false, "uno"), "informe.pdf");
                using (var w = new StreamWriter(archivo.CreateEntry("../fuera.txt").Open())) w.Write("fuera");
            }
            UtilsPdf.VisualizaPdfZip(zip, tmp);
            Assert.Equal(new[] { Path.Combine(tmp, "informe.pdf") }, Directory.GetFiles(tmp));
            Assert.False(File.Exists(Path.Combine(carpeta, "tmp", "fuera.txt")));
            for (int i = 0; i < 100 && !File.Exists(anotado); i++) Thread.Sleep(100);
            Assert.Equal(Path.Combine(tmp, "informe.pdf"), File.ReadAllText(anotado).Trim());
        }

        [Fact]
        public void VisualizaPdfZip_MuestraElErrorSiNoExisteElZip()
        {
            string titulo = null;
            var cerrador = new Thread(() =>
            {
                for (int i = 0; i < 200 && titulo == null; i++)
                {
                    Thread.Sleep(100);
                    var dialogo = Application.OpenForms.Cast<Form>().FirstOrDefault();
                    if (dialogo == null) continue;
                    titulo = dialogo.Text;
                    dialogo.Invoke(new Action(dialogo.Close));
                }
            });
            cerrador.Start();
            UtilsPdf.VisualizaPdfZip(Path.Combine(carpeta, "no-existe.zip"), Path.Combine(carpeta, "tmp"));
            cerrador.Join();
            Assert.Equal("Error", titulo);
        }
    }
}
