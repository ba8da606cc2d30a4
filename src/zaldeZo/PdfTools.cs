using System;

using Microsoft.VisualBasic;

using Org.BouncyCastle.X509;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

namespace zaldeZo
{
    public class PdfTools
    {
        public static void AseguraPDF(string pdfOrigen, string pdfDestino, string ContraseñaUsuario, string ContraseñaPropietario , int Permisos)
        {
            string pdfe_temp = tsl5.Utilidades.ObtieneFicheroAleatorio("pdf");
            using (FileStream stream = new FileStream(pdfe_temp, FileMode.CreateNew, FileAccess.ReadWrite))
            {
                PdfReader reader = new PdfReader(pdfOrigen);
                PdfEncryptor.Encrypt(reader, stream, true, ContraseñaUsuario, ContraseñaPropietario, Permisos);
                reader.Close();
            }
            if (System.IO.File.Exists(pdfDestino)) System.IO.File.Delete(pdfDestino);
            System.IO.File.Move(pdfe_temp, pdfDestino);
        }

        public static void UnePdfsConservandoBookmark(string[] sourcePdfs, string outputPdf)
        {

            try
            {
                Document theDocument = new Document();
                PdfImportedPage importedPage = null;
                PdfCopy writer = null;
                int totalPages = 0;
                int bookmarkLength = 0;
                List<Dictionary<string, object>> bookmarks = new List<Dictionary<string, object>>();
                for (int f = 0; f < sourcePdfs.Length; f++)
                {
                    string sourcePdf = sourcePdfs[f];

                    // Create a reader for a certain document
                    PdfReader reader = new PdfReader(sourcePdf);
                    reader.ConsolidateNamedDestinations();

                    // Retrieve the total number of pages
                    totalPages = reader.NumberOfPages;
                    IList<Dictionary<string, object>> currentBookmarks = SimpleBookmark.GetBookmark(reader);


                    if (f == 0)
                    {
                        theDocument = new Document(reader.GetPageSizeWithRotation(1));
                        writer = new PdfCopy(theDocument, new FileStream(outputPdf, FileMode.Create));
                        theDocument.Open();
                        // ofsetting page number with appropriate page
                        SimpleBookmark.ShiftPageNumbers(currentBookmarks, bookmarkLength, null);
                        bookmarkLength += totalPages;

                        if (currentBookmarks != null)
                        {
                            bookmarks.AddRange(currentBookmarks);
                        }

                    }
                    else
                    {
                        // ofsetting page number with appropriate page
                        SimpleBookmark.ShiftPageNumbers(currentBookmarks, bookmarkLength, null);
                        if (currentBookmarks != null)
                        {
                            bookmarks.AddRange(currentBookmarks);
                        }
                        bookmarkLength += totalPages;
                    }

                    for (int i = 1; i <= totalPages; i++)
                    {

                        importedPage = writer.GetImportedPage(reader, i);
                        writer.AddPage(importedPage);
                    }

                    reader.Close();
                }
                writer.Outlines = bookmarks;
                theDocument.Close();
            
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        public static void UnePdfsConservandoBookmark(string[] sourcePdfs, string[] MarcadoresInicioFichero,  string outputPdf)
        {

            try
            {
                Document theDocument = new Document();
                PdfImportedPage importedPage = null;
                PdfCopy writer = null;
                int totalPages = 0;
                int bookmarkLength = 0;
                List<Dictionary<string, object>> bookmarks = new List<Dictionary<string, object>>();
                PdfReader.unethicalreading = true;

                for (int f = 0; f < sourcePdfs.Length; f++)
                {
                    string sourcePdf = sourcePdfs[f];

                    // Create a reader for a certain document
                    PdfReader reader = new PdfReader(sourcePdf);
                    reader.ConsolidateNamedDestinations();

                    // Retrieve the total number of pages
                    totalPages = reader.NumberOfPages;
                    IList<Dictionary<string, object>> currentBookmarks = SimpleBookmark.GetBookmark(reader);
                    Dictionary<string, object> marcadorActual;

                    if (!string.IsNullOrEmpty(MarcadoresInicioFichero[f]))
                    {
                        marcadorActual = new Dictionary<string, object>();
                        marcadorActual.Add("Action", "GoTo");
                        marcadorActual.Add("Title", MarcadoresInicioFichero[f]);
                        marcadorActual.Add("Page", (bookmarkLength+1).ToString() + " XYZ 0 0 0");

                        bookmarks.Add(marcadorActual);
                    }

                    if (f == 0)
                    {
                        theDocument = new Document(reader.GetPageSizeWithRotation(1));
                        writer = new PdfCopy(theDocument, new FileStream(outputPdf, FileMode.Create));
                        theDocument.Open();
                        // ofsetting page number with appropriate page
                        SimpleBookmark.ShiftPageNumbers(currentBookmarks, bookmarkLength, null);
                        bookmarkLength += totalPages;

                        if (currentBookmarks != null)
                        {
                            bookmarks.AddRange(currentBookmarks);
                        }

                    }
                    else
                    {
                        // ofsetting page number with appropriate page
                        SimpleBookmark.ShiftPageNumbers(currentBookmarks, bookmarkLength, null);
                        if (currentBookmarks != null)
                        {
                            bookmarks.AddRange(currentBookmarks);
                        }
                        bookmarkLength += totalPages;
                    }

                    for (int i = 1; i <= totalPages; i++)
                    {

                        importedPage = writer.GetImportedPage(reader, i);
                        writer.AddPage(importedPage);
                    }

                    reader.Close();
                }
                writer.Outlines = bookmarks;
                theDocument.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

        }

        public static int ObtieneNumeroPaginasPDF(string PDF)
        {
            PdfReader pdfReader = new PdfReader(PDF);

            int pages = pdfReader.NumberOfPages;

            pdfReader.Close();

            return pages;
        }

        public static void ConvierteAPDFX(string PdfOrigen, string PdfDestino)
        {
            PdfReader reader = new PdfReader(PdfOrigen);

            using (FileStream fs = new FileStream(PdfDestino, FileMode.CreateNew))
            {
                PdfStamper stamper = new PdfStamper(reader, fs);
                stamper.Writer.SetPdfVersion(PdfWriter.PDF_VERSION_1_3);
                stamper.Close();
                fs.Close();
            }
            reader.Close();
        }

        public static void RotarPdf(string PdfOrigen, string PdfDestino, int Grados)
        {
            // step 1
            using (FileStream fs = new FileStream(PdfDestino, FileMode.Create))
            {
                // step 2
                PdfReader reader = new PdfReader(PdfOrigen);
                PdfStamper stamper = new PdfStamper(reader, fs);
                int pagecount = reader.NumberOfPages;

                // step 3
                for (int i = 1; i <= pagecount; i++)
                {
                    PdfDictionary page = reader.GetPageN(i);
                    PdfNumber rotate = page.GetAsNumber(PdfName.ROTATE);
                    int GradosPagina = Grados;
                    if (rotate != null)
                    {
                        GradosPagina += rotate.IntValue;
                        GradosPagina %= 360;
                    }
                    page.Put(PdfName.ROTATE, new PdfNumber(GradosPagina));
                }
                stamper.Close();
            }
        }
        /// <summary>
        /// Une una serie de archivos PDF añadiendo un bookmark con el nombre de fichero original
        /// </summary>
        /// <param name="pdfFiles">PDF files to be merged passed in an Array object</param>
        /// <param name="outputPath">Path to output file.</param>
        public static bool UnePdfsConBookmark(string[] pdfFiles, string outputPath)
        {
            bool merged = false;
            int fileCount = 0;
            int count = 0;
            string srcFile = string.Empty;
            PdfReader reader = null;
            int pageCount = 0;
            Document document = null;
            PdfWriter writer = null;
            PdfContentByte cb = null;
            PdfImportedPage page = null;
            int rotation = 0;
            iTextSharp.text.Font boldFont = FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, BaseColor.BLUE);

            try
            {
                //do merging only if there are more than 1 PDF files
                fileCount = pdfFiles.Length;
                if (fileCount > 1)
                {
                    srcFile = pdfFiles[count];
                    reader = new PdfReader(srcFile);
                    pageCount = reader.NumberOfPages;
                    document = new Document(reader.GetPageSizeWithRotation(1), 18, 18, 18, 18);
                    writer = PdfWriter.GetInstance(document, new FileStream(outputPath, FileMode.Create));
                    document.AddAuthor("");
                    document.AddCreationDate();
                    document.AddCreator("");
                    document.AddSubject("");
                    document.AddTitle(Path.GetFileNameWithoutExtension(outputPath));
                    document.AddKeywords("Report, Merged PDF, " + Path.GetFileName(outputPath));
                    document.Open();
                    cb = writer.DirectContent;

                    do
                    {
                        //loop through number of pages
                        int i = 0;
                        while (i < pageCount)
                        {
                            i += 1;
                            document.SetPageSize(reader.GetPageSizeWithRotation(i));
                            document.NewPage();
                            if (i == 1)
                            {
                                iTextSharp.text.Paragraph p = new iTextSharp.text.Paragraph(Path.GetFileName(srcFile).ToUpper(), boldFont);

                                iTextSharp.text.Chapter chap = new iTextSharp.text.Chapter(p, count + 1);
                                document.Add(chap);
                            }

                            page = writer.GetImportedPage(reader, i);
                            rotation = reader.GetPageRotation(i);
                            if (rotation == 90)
                                cb.AddTemplate(page, 0, -1F, 1F, 0, 0, reader.GetPageSizeWithRotation(i).Height);
                            else if (rotation == 270)
                                cb.AddTemplate(page, 0, 1F, -1F, 0, reader.GetPageSizeWithRotation(i).Width + 60, -30);
                            else
                            {
                                cb.AddTemplate(page, 1, 0, 0, 1, 0, 0);
                            }



                        }

                        //next document
                        count += 1;
                        if (count < fileCount)
                        {
                            srcFile = pdfFiles[count];
                            reader = new PdfReader(srcFile);
                            pageCount = reader.NumberOfPages;
                        }
                    } while (count < fileCount);

                    //close the output file
                    document.Close();
                    merged = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return merged;
        }


        public static bool MergePdfFiles(string[] pdfFiles, string outputPath)
        {
            bool merged = false;
            int fileCount = 0;
            int count = 0;
            string srcFile = string.Empty;
            PdfReader reader = null;
            PdfReader.unethicalreading = true;
            int pageCount = 0;
            Document document = null;
            PdfWriter writer = null;
            PdfContentByte cb = null;
            PdfImportedPage page = null;
            int rotation = 0;
            iTextSharp.text.Font boldFont = FontFactory.GetFont("Helvetica", 12, iTextSharp.text.Font.BOLD, BaseColor.BLUE);

            try
            {
                //do merging only if there are more than 1 PDF files
                fileCount = pdfFiles.Length;
                if (fileCount > 1)
                {
                    srcFile = pdfFiles[count];
                    reader = new PdfReader(srcFile);
                    pageCount = reader.NumberOfPages;
                    document = new Document(reader.GetPageSizeWithRotation(1), 18, 18, 18, 18);
                    writer = PdfWriter.GetInstance(document, new FileStream(outputPath, FileMode.Create));
                    document.AddAuthor("");
                    document.AddCreationDate();
                    document.AddCreator("");
                    document.AddSubject("");
                    document.AddTitle(Path.GetFileNameWithoutExtension(outputPath));
                    document.AddKeywords("Report, Merged PDF, " + Path.GetFileName(outputPath));
                    document.Open();
                    cb = writer.DirectContent;

                    do
                    {
                        //loop through number of pages
                        int i = 0;
                        while (i < pageCount)
                        {
                            i += 1;
                            document.SetPageSize(reader.GetPageSizeWithRotation(i));
                            document.NewPage();
                            if (i == 1)
                            {
                                iTextSharp.text.Paragraph p = new iTextSharp.text.Paragraph(Path.GetFileName(srcFile).ToUpper(), boldFont);

                                iTextSharp.text.Chapter chap = new iTextSharp.text.Chapter(p, count + 1);
                                document.Add(chap);
                            }

                            page = writer.GetImportedPage(reader, i);
                            rotation = reader.GetPageRotation(i);
                            if (rotation == 90)
                                cb.AddTemplate(page, 0, -1F, 1F, 0, 0, reader.GetPageSizeWithRotation(i).Height);
                            else if (rotation == 270)
                                cb.AddTemplate(page, 0, 1F, -1F, 0, reader.GetPageSizeWithRotation(i).Width + 60, -30);
                            else
                            {
                                cb.AddTemplate(page, 1, 0, 0, 1, 0, 0);

                            }



                        }

                        //next document
                        count += 1;
                        if (count < fileCount)
                        {
                            srcFile = pdfFiles[count];
                            reader = new PdfReader(srcFile);
                            pageCount = reader.NumberOfPages;
                        }
                    } while (count < fileCount);

                    //close the output file
                    document.Close();
                    merged = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return merged;
        }

        /// <summary>
        /// Une ficheros PDF
        /// </summary>
        /// <param name="PdfsAUnir">Array de Ficheros a unir. Debe estar ordenado</param>
        /// <param name="PdfUnido">Fichero de destino</param>
        public static void UnePdfsITS(string[] PdfsAUnir, string PdfUnido)
        {
            try
            {
                FileStream OutputFile = new FileStream(PdfUnido, FileMode.Create, FileAccess.Write, FileShare.None);
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, OutputFile);
                PdfReader.unethicalreading = true;
                doc.Open();
                PdfReader reader;
                int n;

                for (int f = 0; f < PdfsAUnir.Length; f++)
                {
                    reader = new PdfReader(new RandomAccessFileOrArray(PdfsAUnir[f], true), null);
                    n = reader.NumberOfPages;

                    for (int page = 0; page < n; page++)
                        pdf.AddPage(pdf.GetImportedPage(reader, page + 1));
                }
                doc.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }


        public static void UnePdfsITS(ArrayList PdfsAUnir, string PdfUnido)
        {
            try
            {
                FileStream OutputFile = new FileStream(PdfUnido, FileMode.Create, FileAccess.Write, FileShare.None);
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, OutputFile);
                PdfReader.unethicalreading = true;
                doc.Open();
                PdfReader reader;
                int n;
                for (int f = 0; f < PdfsAUnir.Count; f++)
                {
                    reader = new PdfReader(new RandomAccessFileOrArray((PdfsAUnir[f].ToString()), true), null);
                    n = reader.NumberOfPages;

                    for (int page = 0; page < n; page++)
                        pdf.AddPage(pdf.GetImportedPage(reader, page + 1));
                }

                doc.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }


        public static Stream UnePdfsITS(string[] PdfsAUnir)
        //Podemos  unir ficheros de pdf a stream.
        {
            try
            {
                MemoryStream OutputStream = new MemoryStream();
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, OutputStream);
                pdf.CloseStream = false;
                PdfReader.unethicalreading = true;
                doc.Open();
                PdfReader reader;
                int n;

                for (int f = 0; f < PdfsAUnir.Length; f++)
                {
                    reader = new PdfReader(new RandomAccessFileOrArray((PdfsAUnir[f]), true), null);
                    n = reader.NumberOfPages;

                    for (int page = 0; page < n; page++)
                        pdf.AddPage(pdf.GetImportedPage(reader, page + 1));
                }

                doc.Close();
                return OutputStream;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }


        public static MemoryStream UnePdfsITS(Stream[] PdfsAUnir)
        {
            {
                try
                {
                    if (PdfsAUnir.Length == 1)
                    {
                        return (MemoryStream)PdfsAUnir[0];
                    }
                    MemoryStream OutputStream = new MemoryStream();
                    Document doc = new Document();
                    PdfCopy pdf = new PdfCopy(doc, OutputStream);
                    PdfReader.unethicalreading = true;
                    doc.Open();
                    PdfReader reader;
                    int n;
                    for (int f = 0; f < PdfsAUnir.Length; f++)
                    {
                        reader = new PdfReader(PdfsAUnir[f], null);
                        n = reader.NumberOfPages;

                        for (int page = 0; page < n; page++)
                            pdf.AddPage(pdf.GetImportedPage(reader, page + 1));
                    }

                    doc.Close();
                    return OutputStream;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message, ex);
                }
            }
        }
        public static void UnePdfsITS(Stream[] PdfsAUnir, string PdfUnido)
        {
            try
            {
                FileStream OutputFile = new FileStream(PdfUnido, FileMode.Create, FileAccess.Write, FileShare.None);
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, OutputFile);
                PdfReader.unethicalreading = true;
                doc.Open();
                PdfReader reader;
                int n;
                for (int f = 0; f < PdfsAUnir.Length; f++)
                {
                    reader = new PdfReader(PdfsAUnir[f], null);
                    n = reader.NumberOfPages;

                    for (int page = 0; page < n; page++)
                        pdf.AddPage(pdf.GetImportedPage(reader, page + 1));
                }

                doc.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        public static void UnePdfsITS(byte[][] PdfsAUnir, string PdfUnido)
        {

            try
            {
                FileStream OutputFile = new FileStream(PdfUnido, FileMode.Create, FileAccess.Write, FileShare.None);
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, OutputFile);
                PdfReader.unethicalreading = true;
                doc.Open();
                PdfReader reader;
                int n;
                for (int f = 0; f < PdfsAUnir.Length; f++)
                {
                    reader = new PdfReader(PdfsAUnir[f], null);
                    n = reader.NumberOfPages;
                    for (int page = 0; page < n; page++)
                        pdf.AddPage(pdf.GetImportedPage(reader, page + 1));
                }

                doc.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
        /// <summary>
        /// Recorta un pdf según las páginas de inicio y fin pasadas como parámetro
        /// </summary>
        /// <param name="PdfOrigen"></param>
        /// <param name="PdfRecortado"></param>
        /// <param name="PaginaInicio"></param>
        /// <param name="PaginaFin"></param>
        public static void RecortaPDF(string PdfOrigen, string PdfRecortado, int PaginaInicio, int PaginaFin)
        {
            try
            {
                FileStream OutputFile = new FileStream(PdfRecortado, FileMode.Create, FileAccess.Write, FileShare.None);
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, OutputFile);
                PdfReader.unethicalreading = true;
                doc.Open();
                PdfReader reader = new PdfReader(new RandomAccessFileOrArray(PdfOrigen, true), null);
                for (int page = PaginaInicio; page <= PaginaFin; page++)
                {
                    pdf.AddPage(pdf.GetImportedPage(reader, page));
                }
                doc.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        public static void InsertarImagenenDocumentoITS(Document Documento, string FicheroImagen, float CoordenadaX,
        float CoordenadaY, float PorcentajeEscala)
        {
            // Inserta una imagen en el documento pasado como parámetro.
            // Anterior a su uso, debe crearse el documento

            try
            {
                iTextSharp.text.Image OImagen = iTextSharp.text.Image.GetInstance(FicheroImagen);
                OImagen.SetAbsolutePosition(CoordenadaX, CoordenadaY);
                OImagen.ScalePercent(PorcentajeEscala);
                Documento.Add(OImagen);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Rellena un formulario pdf
        /// </summary>
        /// <param name="PdfOrigen"></param>
        /// <param name="PdfDestino"></param>
        /// <param name="Valores"></param>
        public static void RellenaFormularioPDF(string PdfOrigen, string PdfDestino, Hashtable Valores, bool Aplanar = true)
        {
            try
            {
                FileStream fs = new FileStream(PdfDestino, System.IO.FileMode.CreateNew, FileAccess.Write);
                RellenaFormularioPDF(PdfOrigen, fs, Valores, Aplanar);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        public static void RellenaFormularioPDF(string PdfOrigen, string PdfDestino, string Valores, bool Aplanar = true)
        {
            try
            {
                FileStream fs = new FileStream(PdfDestino, FileMode.CreateNew, FileAccess.Write);
                //creacion de la tabla hash para despue llamar a la anterior rutina.
                Hashtable Propiedades = new Hashtable();
                string[] Valors = Valores.Split('|');
                foreach (string Rep in Valors)
                    Propiedades.Add(Rep.Split(':')[0], Rep.Split(':')[1]);
                RellenaFormularioPDF(PdfOrigen, fs, Propiedades, Aplanar);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Rellena un formulario en un PDF y permite aplanarlo si es necesario (Ignora los campos incorrectos)
        /// </summary>
        /// <param name="PdfOrigen"></param>
        /// <param name="Destino"></param>
        /// <param name="Valores"></param>
        public static void RellenaFormularioPDF(string PdfOrigen, Stream Destino, Hashtable Valores, bool Aplanar = true)
        {
            try
            {
                PdfReader reader = new PdfReader(PdfOrigen);
                PdfStamper stamper = new PdfStamper(reader, Destino);
                AcroFields formFields = stamper.AcroFields;
                //asignacion de los valores a los campos de la hoja.
                foreach (DictionaryEntry Actual in Valores)
                {
                    try
                    {
                        //pasa cada una de los pares de valores.
                        formFields.SetField(Convert.ToString(Actual.Key), Convert.ToString(Actual.Value));
                        //actualiza un campo de un formulario. Sino existe lo ignora.
                    }
                    catch (Exception)
                    {
                    }
                }

                stamper.FormFlattening = Aplanar;
                stamper.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Devuelve 1 o más PDFs tantos como filas contenga el DataTable. CADA PDF SE GENERAR CON EL OBJETO DATATABLE (NOMBRE DE COLUMNA, VALOR)
        /// </summary>
        /// <param name="PdfOrigen"></param>
        /// <param name="Valores"></param>
        /// <param name="Aplanar"></param>
        /// <returns>Array de bytes del PDF resultado de la operación</returns>
        public static byte[] RellenaFormularioPDF(string PdfOrigen, DataTable Valores, bool Aplanar = true)
        {
            try
            {
                System.IO.MemoryStream[] OutputStream = new MemoryStream[Valores.Rows.Count];
                int i, j;
                for (i = 0; i <= Valores.Rows.Count - 1; i++)
                {
                    PdfReader reader = new PdfReader(PdfOrigen);
                    System.IO.MemoryStream Destino = new MemoryStream();
                    PdfStamper stamper = new PdfStamper(reader, Destino);
                    AcroFields formFields = stamper.AcroFields;
                    for (j = 0; j <= Valores.Columns.Count - 1; j++)
                    {
                        try
                        {
                            formFields.SetField(Valores.Columns[j].ColumnName, Valores.Rows[i][j].ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }

                    stamper.FormFlattening = Aplanar;
                    stamper.Close();
                    OutputStream[i] = new MemoryStream(Destino.ToArray());
                }

                if (Valores.Rows.Count == 1)
                    //Si un único documento podemos retornar el de la fila 0 pues existirá si o si.
                    return OutputStream[0].ToArray();
                else
                    return UnePdfsITS(OutputStream).ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Rellena un formulario en un PDF y permite aplanarlo si es necesario (Ignora los campos incorrectos)
        /// </summary>
        /// <param name="PdfOrigen"></param>
        /// <param name="Valores"></param>
        /// <param name="Aplanar"></param>
        public static byte[] RellenaFormularioPDF(byte[] PdfOrigen, Hashtable Valores, bool Aplanar = true)
        {
            try
            {
                MemoryStream Destino = new MemoryStream();
                PdfReader reader = new PdfReader(PdfOrigen);
                PdfStamper stamper = new PdfStamper(reader, Destino);
                AcroFields formFields = stamper.AcroFields;
                foreach (DictionaryEntry Actual in Valores)
                {
                    try
                    {
                        formFields.SetField(Convert.ToString(Actual.Key), Convert.ToString(Actual.Value));
                    }
                    catch (Exception)
                    {
                    }
                }

                stamper.FormFlattening = Aplanar;
                stamper.Close();
                return Destino.ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
        /// <summary>
        /// Añade propiedades (tablas hash) a los metadatos de un pdf
        /// </summary>
        /// <param name="FicheroPdf"></param>
        /// <param name="Valores"></param>
        public static void AñadePropiedadesAPdf(string FicheroPdf, Hashtable Valores)
        {
            try
            {
                PdfReader reader = new PdfReader(FicheroPdf);
                string tempFilename = FicheroPdf + ".tmp.pdf";
                FileStream Destino = new FileStream(tempFilename, FileMode.Create);
                PdfStamper stamper = new PdfStamper(reader, Destino);
                if (stamper.MoreInfo == null)
                {
                    stamper.MoreInfo = new Dictionary<string, string>();
                }

                foreach (DictionaryEntry Actual in Valores)
                {
                    stamper.MoreInfo.Add(Convert.ToString(Actual.Key), Convert.ToString(Actual.Value));
                }
                stamper.Close();
                reader.Close();
                //Eliminamos el fichero y renombramos el path pues al usar Stamper no se renombra.
                File.Delete(FicheroPdf);
                File.Move(tempFilename, FicheroPdf);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Añade propiedades (tablas hash) a los metadatos de un pdf
        /// </summary>
        /// <param name="FicheroPdf"></param>
        /// <param name="Valores"></param>
        public static MemoryStream AñadePropiedadesAPdf(MemoryStream FicheroPdf, Hashtable Valores)
        {
            try
            {
                PdfReader reader = new PdfReader(FicheroPdf);
                MemoryStream Destino = new MemoryStream();
                PdfStamper stamper = new PdfStamper(reader, Destino);
                if (stamper.MoreInfo == null)
                {
                    stamper.MoreInfo = new Dictionary<string, string>();
                }

                foreach (DictionaryEntry Actual in Valores)
                {
                    stamper.MoreInfo.Add(Convert.ToString(Actual.Key), Convert.ToString(Actual.Value));
                }

                stamper.Close();
                reader.Close();
                return Destino;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Devuelve el stream correspondiente a la imagen de una página de PDF dada
        /// </summary>
        /// <param name="FicheroPdf"></param>
        /// <param name="NumeroPagina"></param>
        /// <param name="LargestEdgeEnd">Tamaño máximo de la imagen en píxeles</param>
        public static System.IO.MemoryStream ObtieneImagenDePagina(string FicheroPdf, int NumeroPagina, int LargestEdgeEnd)
        {
            try
            {
                DevExpress.Pdf.PdfDocumentProcessor processor = new DevExpress.Pdf.PdfDocumentProcessor();
                processor.LoadDocument(FicheroPdf);

                Bitmap OBitmap = processor.CreateBitmap(NumeroPagina, LargestEdgeEnd);
                MemoryStream Stream = new MemoryStream();
                OBitmap.Save(Stream, ImageFormat.Png);
                return Stream;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Devuelve en un List(of String) los nombres de los firmantes del PDF firmado.
        /// </summary>
        /// <param name="FicheroPdf"></param>
        public static List<string> ObtieneFirmantesPDFFirmado(string FicheroPdf)
        {
            try
            {
                PdfReader reader = new PdfReader(FicheroPdf);
                AcroFields af = reader.AcroFields;
                List<string> names = af.GetSignatureNames();
                List<string> NombreFirmantes = new List<string>();
                foreach (string currentName in names)
                {
                    PdfPKCS7 pk = af.VerifySignature(currentName);
                    NombreFirmantes.Add(pk.SignName);
                }

                return NombreFirmantes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Inserta el texto de un fichero RTF de texto con marcas de negrita, cursiva y subrayado en la columna indicada de la página actual
        /// </summary>
        public static void InsertaFicheroRTFTSenDocumentoITS(PdfWriter wr, string FicheroRTFTS, float llX, float llY, float upX, float Upy)
        {
            int nFichero = FileSystem.FreeFile();
            string linea = "";
            FileSystem.FileOpen(nFichero, FicheroRTFTS, OpenMode.Input, OpenAccess.Read, OpenShare.Default, -1);
            int nLinea = 0;
            int estilo = 0;
            string marcas = "";
            iTextSharp.text.Font fuente = FontFactory.GetFont("Courier", 11.8f, iTextSharp.text.Font.NORMAL);
            string texto = "";
            iTextSharp.text.Paragraph parrafo = new iTextSharp.text.Paragraph();
            while (!FileSystem.EOF(nFichero))
            {
                linea = FileSystem.LineInput(nFichero);
                if (linea == null)
                {
                    break;
                }
                linea = tsl5.Extensiones.StringExtensions.ConvierteDeRoman8AWindows(linea);
                texto = "";
                nLinea += 1;
                if (nLinea % 2 == 1 || linea.Length > 0)
                {
                    while (linea.Length > 0)
                    {
                        //acumulamos el texto hasta la siguiente marca
                        while (!(linea.StartsWith("{\\b\\") || linea.StartsWith("{\\i\\") || linea.StartsWith("{\\ul\\") || linea.StartsWith("}") || linea.Length == 0))
                        {
                            texto += linea.Substring(0, 1);
                            linea = linea.Substring(1);
                        }
                        parrafo.Add(new Phrase(texto, fuente));
                        texto = "";
                        if (linea.StartsWith("{\\b\\"))
                        {
                            marcas += "\\b\\";
                            linea = linea.Substring(4);
                            estilo += iTextSharp.text.Font.BOLD;
                        }
                        else if (linea.StartsWith("{\\i\\"))
                        {
                            marcas += "\\i\\";
                            linea = linea.Substring(4);
                            estilo += iTextSharp.text.Font.ITALIC;
                        }
                        else if (linea.StartsWith("{\\ul\\"))
                        {
                            marcas += "\\ul\\";
                            linea = linea.Substring(5);
                            estilo += iTextSharp.text.Font.UNDERLINE;
                        }
                        else if (linea.StartsWith("}"))
                        {
                            //cerramos la última marca abierta
                            linea = linea.Substring(1);
                            if (marcas.EndsWith("\\b\\"))
                            {
                                marcas = marcas.Substring(0, marcas.Length - 3);
                                estilo -= iTextSharp.text.Font.BOLD;
                            }
                            else if (marcas.EndsWith("\\i\\"))
                            {
                                marcas = marcas.Substring(0, marcas.Length - 3);
                                estilo -= iTextSharp.text.Font.ITALIC;
                            }
                            else if (marcas.EndsWith("\\ul\\"))
                            {
                                marcas = marcas.Substring(0, marcas.Length - 4);
                                estilo -= iTextSharp.text.Font.UNDERLINE;
                            }
                        }
                        fuente = FontFactory.GetFont("Courier", 11.8f, estilo);
                    }
                    if (texto.Length > 0)
                        parrafo.Add(new Phrase(texto + Environment.NewLine, fuente));
                    else
                    {
                        parrafo.Add(new Phrase(Environment.NewLine, fuente));
                    }
                }
            }
            FileSystem.FileClose(nFichero);
            PdfContentByte cb = wr.DirectContent;
            ColumnText columna = new ColumnText(cb);
            columna.SetSimpleColumn(llX, llY, upX, Upy);
            columna.AddText(parrafo);
            columna.Go();
        }

        /// <summary>
        /// Firma un pdf.
        /// </summary>
        /// <param name="cert"></param>
        /// <param name="PdfOrigen"></param>
        /// <param name="pdfDestino"></param>
        /// <param name="Razon"></param>
        /// <param name="Contacto"></param>
        /// <param name="Localizacion"></param>
        public static void FirmaPDF(X509Certificate2 cert, string ClavePDF, Stream PdfOrigen, Stream pdfDestino,
        string Razon, string Contacto, string Localizacion, string RutaTmp, bool EliminarFirmasAnteriores = true,
        bool SobreescribirCSP = false)
        {
            try
            {
                if (SobreescribirCSP)
                {
                    //Sacamos una clave privada para este certificado (Lo forzamos en Microsoft Antiguo)
                    System.Security.Cryptography.RSACryptoServiceProvider PrivateKey = (System.Security.Cryptography.RSACryptoServiceProvider)cert.PrivateKey;
                    //Creamos un nuevo RSACryptoServiceProvider basado  en los datos exportados desde la clave actual.
                    System.Security.Cryptography.CspParameters cspParams = new System.Security.Cryptography.CspParameters();
                    cspParams.KeyContainerName = "JALBEREN-" + System.Guid.NewGuid().ToString();
                    System.Security.Cryptography.RSACryptoServiceProvider rsaProvider = new System.Security.Cryptography.RSACryptoServiceProvider(cspParams);
                    rsaProvider.ImportParameters(PrivateKey.ExportParameters(true));
                    cert.PrivateKey = rsaProvider;
                }
                //create the signature */
                PdfReader reader = new PdfReader(PdfOrigen);
                PdfStamper stamper = PdfStamper.CreateSignature(reader, pdfDestino, '\0', RutaTmp, !EliminarFirmasAnteriores);
                PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                /* set some import field */
                appearance.Contact = Contacto;
                appearance.Reason = Razon;
                appearance.Location = Localizacion;
                if (!string.IsNullOrEmpty(ClavePDF))
                {
                    //Establecemos una contraseña para abrir documento. Además establecemos los permisos para imprimir y performar operaciones de copia.
                    stamper.SetEncryption(null, System.Text.Encoding.ASCII.GetBytes(ClavePDF), PdfWriter.ALLOW_PRINTING, false);
                }
                //firmamos con el algoritmo SH256
                IExternalSignature es = new X509Certificate2Signature(cert, "SHA-256");
                //Recogemos los certificados  de este certificado.
                X509CertificateParser cp = new X509CertificateParser();
                Org.BouncyCastle.X509.X509Certificate[] chain = { cp.ReadCertificate(cert.RawData) };
                //Importante MessageDigest es 256 por lo que a priori da igual el digest en este caso.
                MakeSignature.SignDetached(appearance, es, chain, null, null, null, 0, CryptoStandard.CMS);
                stamper.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        public static void FirmaPDF(X509Certificate2 cert, PdfStamper stamper, string Razon, string Contacto, string Localizacion, bool SobreescribirCSP = false)
        {
            try
            {
                if (SobreescribirCSP)
                {
                    //Sacamos una clave privada para este certificado (Lo forzamos en Microsoft Antiguo)
                    System.Security.Cryptography.RSACryptoServiceProvider PrivateKey = (System.Security.Cryptography.RSACryptoServiceProvider)cert.PrivateKey;
                    System.Security.Cryptography.CspKeyContainerInfo info = new System.Security.Cryptography.RSACryptoServiceProvider().CspKeyContainerInfo;
                    System.Security.Cryptography.CspParameters parameters = new System.Security.Cryptography.CspParameters(info.ProviderType, info.ProviderName, PrivateKey.CspKeyContainerInfo.KeyContainerName);
                    PrivateKey = new System.Security.Cryptography.RSACryptoServiceProvider(parameters);
                    cert.PrivateKey = PrivateKey;
                }
                //create the signature */
                PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                /* set some import field */
                appearance.Contact = Contacto;
                appearance.Reason = Razon;
                appearance.Location = Localizacion;
                //firmamos con el algoritmo SH256
                IExternalSignature es = new X509Certificate2Signature(cert, "SHA-256");
                //Recogemos los certificados  de este certificado.
                X509CertificateParser cp = new X509CertificateParser();
                Org.BouncyCastle.X509.X509Certificate[] chain = { cp.ReadCertificate(cert.RawData) };
                MakeSignature.SignDetached(appearance, es, chain, null, null, null, 0, CryptoStandard.CMS);
                stamper.Close();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
