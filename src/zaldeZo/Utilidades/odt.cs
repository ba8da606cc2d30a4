using System;
using System.IO;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace zaldeZo.Utilidades
{
    public class odt
    {

        /// <summary>
        /// Exportar un documento odt a pdf
        /// </summary>
        /// <param name="FicheroDestino"></param>
        /// <param name="FicheroOrigen"></param>
        public static void ExportarApdf(string FicheroOrigen, string FicheroDestino)
        {
            try
            {
                var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(FicheroOrigen, DevExpress.XtraRichEdit.DocumentFormat.OpenDocument);
                servidorWord.Options.Export.Html.EmbedImages = true;
                var miStr = new System.IO.FileStream(FicheroDestino, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                servidorWord.ExportToPdf(miStr);
                miStr.Close();
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Exportar un documento odt a pdf
        /// </summary>
        /// <param name="FicheroOrigen"></param>
        /// <returns>Una array de bytes con el resultado</returns>
        /// <remarks></remarks>
        public static byte[] ExportarApdf(string FicheroOrigen)
        {
            try
            {
                var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(FicheroOrigen, DevExpress.XtraRichEdit.DocumentFormat.OpenDocument);
                servidorWord.Options.Export.Html.EmbedImages = true;
                var opciones = new DevExpress.XtraPrinting.PdfExportOptions();
                opciones.Compressed = true;
                var miStr = new System.IO.MemoryStream();
                servidorWord.ExportToPdf(miStr, opciones);
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                return miStr.ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }



        /// <summary>
        /// Exportar un documento odt a PDF
        /// </summary>
        /// <param name="Documento"></param>
        /// <param name="Destino"></param>
        /// <remarks></remarks>
        public static void ExportarApdf(Stream Documento, Stream Destino)
        {
            try
            {
                var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(Documento, DevExpress.XtraRichEdit.DocumentFormat.OpenDocument);
                servidorWord.Options.Export.Html.EmbedImages = true;
                var opciones = new DevExpress.XtraPrinting.PdfExportOptions();
                opciones.Compressed = true;
                servidorWord.ExportToPdf(Destino, opciones);
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Exportar un documento odt a un array de bytes para poder guardar en cualquier origen o manejarlo de la forma deseada
        /// </summary>
        /// <param name="Documento"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static byte[] ExportarApdf(Stream Documento)
        {
            try
            {
                var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(Documento, DevExpress.XtraRichEdit.DocumentFormat.OpenDocument);
                servidorWord.Options.Export.Html.EmbedImages = true;
                var opciones = new DevExpress.XtraPrinting.PdfExportOptions();
                opciones.Compressed = true;
                var miStr = new System.IO.MemoryStream();
                servidorWord.ExportToPdf(miStr, opciones);
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                return miStr.ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

    }
}
