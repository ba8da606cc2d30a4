using System;
using DevExpress.XtraRichEdit;
using System.IO;

namespace zaldeZo.Utilidades
{
    public class Pdf
    {
        public Pdf()
        {
        }

        /// <summary>
        ///  Transforma un documento word/odt en un Pdf
        /// </summary>
        /// <param name="DocumentoOrigen">Ruta con el documento origen</param>
        /// <param name="TipoDocumentoOrigen"></param>
        /// <param name="PdfDestino">Ruta con el pdf generado</param>
        public static void DocumentoApdf(string DocumentoOrigen, DocumentFormat TipoDocumentoOrigen, string PdfDestino)
        {
            try
            {
                using var fsOrigen = new System.IO.FileStream(DocumentoOrigen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                using var fsDestino = new System.IO.FileStream(PdfDestino, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                DocumentoApdf(fsOrigen, TipoDocumentoOrigen, fsDestino);
                fsDestino.Close();
                fsOrigen.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Exportar un documento a PDF
        /// </summary>
        /// <param name="DocumentoOrigen"></param>
        /// <param name="TipoDocumentoOrigen"></param>
        /// <param name="PdfDestino"></param>
        public static void DocumentoApdf(Stream DocumentoOrigen, DocumentFormat TipoDocumentoOrigen, Stream PdfDestino)
        {
            try
            {
                using var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(DocumentoOrigen, TipoDocumentoOrigen);

                servidorWord.Options.Export.Html.EmbedImages = true;
                var opciones = new DevExpress.XtraPrinting.PdfExportOptions();
                opciones.Compressed = true;
                servidorWord.ExportToPdf(PdfDestino, opciones);
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
