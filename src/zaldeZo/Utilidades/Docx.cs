using System;
using System.Linq;
using DevExpress.XtraRichEdit;
using System.Data;
using System.IO;
using System.Diagnostics;
using Microsoft.VisualBasic;

namespace zaldeZo.Utilidades
{
    public class Docx
    {
        
        public Docx()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tabla">Datos en formato de DataTable</param>
        /// <param name="Plantilla">Plantilla en array de bytes</param>
        /// <param name="FormatoPDF">False si se quiere el DOCX resultante, True si se quiere el PDF directamente</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static byte[] CombinaDocx(System.Data.DataTable tabla, byte[] Plantilla, bool FormatoPDF, int NumRegBloque = 1000)
        {
            try
            {
                // 08-08-2017: Método para combinar documentos Word (docx) en bloques
                // Obtenemos el número de iteraciones para generar los bloques en función del número de registro que se quieran combinar
                // El bloque se puede cambiar en  la función a través del parámetro opcional NumRegBloque
                if (FormatoPDF)
                {
                    int Iteraciones = System.Convert.ToInt32(Conversion.Int(tabla.Rows.Count / System.Convert.ToDouble(NumRegBloque)) - 1);
                    if ((tabla.Rows.Count % NumRegBloque) > 0)
                        Iteraciones += 1;
                    string[] PdfsCombinados = new string[Iteraciones + 1];
                    string[] DocxsCombinados = new string[Iteraciones + 1];
                    // En cada iteracion creamos un documento docx y un pdf
                    for (int i = 0; i <= Iteraciones; i++)
                    {
                        DocxsCombinados[i] = tsl5.Utilidades.ObtieneFicheroAleatorio("docx");
                        PdfsCombinados[i] = tsl5.Utilidades.ObtieneFicheroAleatorio("pdf");
                        Stream docxDestino = new FileStream(DocxsCombinados[i], FileMode.CreateNew, FileAccess.Write);
                        int regIni = i * NumRegBloque;
                        int regFin = Math.Min(i * NumRegBloque + NumRegBloque - 1, tabla.Rows.Count - 1);
                        Debug.WriteLine(DateAndTime.Now.ToString() + " Bloque " + i + " " + regIni + "-" + regFin);
                        var miStr = new MemoryStream(Plantilla);
                        try
                        {
                            Combinar(miStr, tabla, ref docxDestino, regIni, regFin, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                        }
                        finally
                        {
                            docxDestino.Close();
                        }
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        Debug.WriteLine(DateAndTime.Now.ToString() + " Bloque " + i + " " + regIni + "-" + regFin + " a pdf");                    
                        ExportarApdf(DocxsCombinados[i], PdfsCombinados[i]);
                        Debug.WriteLine(DateAndTime.Now.ToString() + " Fin Bloque " + i + " " + regIni + "-" + regFin + " a pdf");                    
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }


                    // Para generar el pdf final dentro de un stream se unen todos los pdfs en uno solo y accedemos al contenido

                    var pdfDestino = (MemoryStream)PdfTools.UnePdfsITS(PdfsCombinados);
                    foreach (string fichero in DocxsCombinados.Concat(PdfsCombinados))
                        File.Delete(fichero);
                    return pdfDestino.ToArray();
                }
                else
                {
                    // Combinar sin bloques si se genera el resultado directamente en Docx
                    string docxOrigen;
                    do
                        docxOrigen = tsl5.Utilidades.ObtieneFicheroAleatorio("docx");
                    while (System.IO.File.Exists(docxOrigen));
                    Stream docxDestino = new FileStream(docxOrigen, FileMode.CreateNew, FileAccess.Write);
                    var miStr = new MemoryStream(Plantilla);
                    try
                    {
                        Combinar(miStr, tabla, ref docxDestino, 0, tabla.Rows.Count, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                    }
                    finally
                    {
                        docxDestino.Close();
                    }
                    byte[] docxCombinado = File.ReadAllBytes(docxOrigen);
                    File.Delete(docxOrigen);
                    return docxCombinado;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tabla">Datos en formato DataTable</param>
        /// <param name="Plantilla">Plantilla en array de bytes (donde resaltaremos los campos de combinado)</param>
        /// <param name="FormatoPDF">False si queremos el docx combinado, True si queremos el PDF resultante</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public static System.IO.Stream CombinaDocxStream(System.Data.DataTable tabla, byte[] Plantilla, bool FormatoPDF)
        {
            try
            {
                System.IO.Stream Destino = new System.IO.MemoryStream();
                var miStr = new System.IO.MemoryStream(Plantilla);
                Combinar(miStr, tabla, ref Destino, 0, tabla.Rows.Count, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                Destino.Seek(0L, System.IO.SeekOrigin.Begin);
                if (FormatoPDF)
                    return ExportarApdf(Destino);
                else
                    return Destino;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }




        // FUNCIONES DE COMBINADO



        /// <summary>
        /// 
        /// </summary>
        /// <param name="Plantilla">Docx con el que combinar</param>
        /// <param name="Datos">Datos en formato tabla</param>
        /// <param name="Destino">Stream Destino (donde resaltaremos los campos)</param>
        /// <param name="formato">Formato</param>
        /// <remarks></remarks>
        public static void Combinar(System.IO.Stream Plantilla, System.Data.DataTable Datos, ref System.IO.Stream Destino, int PrimerRegistro, int UltimoRegistro, DevExpress.XtraRichEdit.DocumentFormat Formato)
        {
            try
            { // 8-08-2017 Se añaden variables a los método mailmerge para obtener unicamente un rango del origen

                using var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(Plantilla, Formato);
                var mergeOpciones = servidorWord.CreateMailMergeOptions();
                mergeOpciones.FirstRecordIndex = PrimerRegistro;
                mergeOpciones.LastRecordIndex = UltimoRegistro;
                mergeOpciones.MergeMode = DevExpress.XtraRichEdit.API.Native.MergeMode.NewSection;
                servidorWord.Options.MailMerge.DataSource = Datos;
                servidorWord.Options.MailMerge.ViewMergedData = true;
                servidorWord.Options.Export.Html.EmbedImages = true;
                servidorWord.Options.MailMerge.ActiveRecord = 0; // Obligatorio para XtraRichEdit 16.2
                servidorWord.MailMerge(mergeOpciones, Destino, Formato);
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }



        // FUNCIONES PARA EXPORTAR A PDF



        /// <summary>
        /// Exportar un documento Word a pdf
        /// </summary>
        /// <param name="FicheroDestino"></param>
        /// <param name="FicheroOrigen">Docx</param>
        /// <remarks></remarks>
        public static void ExportarApdf(string FicheroOrigen, string FicheroDestino)
        {
            try
            {
                using var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(FicheroOrigen, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                servidorWord.Options.Export.Html.EmbedImages = true;
                using var miStr = new FileStream(FicheroDestino, FileMode.Create, System.IO.FileAccess.Write);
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
        /// Exportar un documento Word a Pdf
        /// </summary>
        /// <param name="Docx"></param>
        /// <returns>MemoryStream con el contenido Pdf del Docx</returns>
        /// <remarks></remarks>
        public static System.IO.MemoryStream ExportarApdf(System.IO.Stream Docx)
        {
            try
            {
                var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(Docx, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                servidorWord.Options.Export.Html.EmbedImages = true;
                // 2017-07-28 Paso de array de bytes a memoryStream
                var miStr = new System.IO.MemoryStream();
                servidorWord.ExportToPdf(miStr);
                servidorWord.Dispose();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                miStr.Seek(0L, System.IO.SeekOrigin.Begin);
                return miStr;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }


        /// <summary>
        /// Exportar un documento Word a PDF
        /// </summary>
        /// <param name="Documento"></param>
        /// <param name="Destino"></param>
        /// <remarks></remarks>
        public static void ExportarApdf(System.IO.Stream Documento, System.IO.Stream Destino)
        {
            try
            {
                var servidorWord = new DevExpress.XtraRichEdit.RichEditDocumentServer();
                servidorWord.LoadDocument(Documento, DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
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
    } // ClaseDocx
}
