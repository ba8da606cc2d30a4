// Stand-in for DevExpress.Pdf.PdfDocumentProcessor, commercial and served by no registry.
// Only the members zaldeZo calls: a page is rendered by poppler's pdftoppm.
using System.Drawing;
using System.IO;
using DevExpress.XtraRichEdit;

namespace DevExpress.Pdf
{
    public class PdfDocumentProcessor
    {
        private string fichero;

        public void LoadDocument(string ficheroPdf) => fichero = ficheroPdf;

        /// <summary>La página (desde 1) como imagen cuyo lado mayor mide largestEdgeLength píxeles.</summary>
        public Bitmap CreateBitmap(int pageNumber, int largestEdgeLength)
        {
            string salida = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Programa.Ejecuta("pdftoppm", $"-f {pageNumber} -l {pageNumber} -png -singlefile -scale-to {largestEdgeLength} \"{fichero}\" \"{salida}\"");
            byte[] png = File.ReadAllBytes(salida + ".png");
            File.Delete(salida + ".png");
            return new Bitmap(new MemoryStream(png));
        }
    }
}
