extern alias lgpl;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using P = lgpl::iTextSharp.text.pdf;

namespace zaldeZo.Tests
{
    public class PdfToolsTests
    {
        private readonly string carpeta = Ayuda.Carpeta();

        private string Pdf(string nombre, bool marcadores, params string[] paginas) => Ayuda.CreaPdf(Path.Combine(carpeta, nombre), marcadores, paginas);

        private static List<string> Marcadores(string pdf)
            => P.SimpleBookmark.GetBookmark(Ayuda.Lee(pdf)).Select(m => m["Title"] + "@" + m["Page"].ToString().Split(' ')[0]).ToList();

        [Fact]
        public void AseguraPDF_SoloAbreConLaContraseñaDeUsuarioYGuardaLosPermisos()
        {
            string destino = Path.Combine(carpeta, "seguro.pdf");
            PdfTools.AseguraPDF(Pdf("a.pdf", false, "uno"), destino, "usuario", "propietario", P.PdfWriter.ALLOW_PRINTING);
            Assert.ThrowsAny<System.Exception>(() => Ayuda.Lee(destino));
            var reader = new P.PdfReader(destino, System.Text.Encoding.ASCII.GetBytes("usuario"));
            Assert.Equal(P.PdfWriter.ALLOW_PRINTING, reader.Permissions & P.PdfWriter.ALLOW_PRINTING);
            Assert.Equal(0, reader.Permissions & P.PdfWriter.ALLOW_COPY);
        }
    }
}
