// Stand-in for iTextSharp 5 (namespace iTextSharp.text.pdf), which no registry serves.
// Only the members zaldeZo's PdfTools calls; each hands on to iTextSharp.LGPLv2.Core (extern alias lgpl),
// keeping iText 5's behaviour where the callers rely on it.
extern alias lgpl;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lgpl::System.util;
using iTextSharp.text.pdf.security;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfReader
    {
        internal readonly L.PdfReader I;
        public PdfReader(string fichero) { I = new L.PdfReader(fichero); }
        public PdfReader(byte[] pdf) { I = new L.PdfReader(pdf); }
        public PdfReader(Stream pdf) : this(pdf, null) { }
        public PdfReader(Stream pdf, byte[] clavePropietario) { I = new L.PdfReader(pdf, clavePropietario, false); }
        public PdfReader(byte[] pdf, byte[] clavePropietario) { I = new L.PdfReader(pdf, clavePropietario); }
        public PdfReader(RandomAccessFileOrArray pdf, byte[] clavePropietario) { I = new L.PdfReader(pdf.I, clavePropietario); }

        /// <summary>Abre también los PDF protegidos con contraseña de propietario.</summary>
        public static bool unethicalreading
        {
            get => L.PdfReader.AllowOpenWithFullPermissions;
            set => L.PdfReader.AllowOpenWithFullPermissions = value;
        }

        public int NumberOfPages => I.NumberOfPages;
        public AcroFields AcroFields => new AcroFields(I.AcroFields);
        public void ConsolidateNamedDestinations() => I.ConsolidateNamedDestinations();
        public Rectangle GetPageSizeWithRotation(int pagina) => new Rectangle(I.GetPageSizeWithRotation(pagina));
        public int GetPageRotation(int pagina) => I.GetPageRotation(pagina);
        public PdfDictionary GetPageN(int pagina) => new PdfDictionary(I.GetPageN(pagina));
        public void Close() => I.Close();
    }

    public class RandomAccessFileOrArray
    {
        internal readonly L.RandomAccessFileOrArray I;
        public RandomAccessFileOrArray(string fichero, bool forzarLectura) { I = new L.RandomAccessFileOrArray(fichero, forzarLectura); }
    }

    public static class PdfEncryptor
    {
        public static void Encrypt(PdfReader reader, Stream destino, bool fuerte, string usuario, string propietario, int permisos)
            => L.PdfEncryptor.Encrypt(reader.I, destino, fuerte, usuario, propietario, permisos);
    }

    public class PdfWriter
    {
        public const char PDF_VERSION_1_3 = '3';
        public const int ALLOW_PRINTING = L.PdfWriter.ALLOW_PRINTING;
        internal readonly L.PdfWriter I;
        internal readonly Stream Flujo;
        internal PdfStamper Stamper;
        internal PdfWriter(L.PdfWriter i, Document documento, Stream flujo)
        {
            I = i;
            Flujo = flujo;
            if (documento != null) documento.Escritor = this;
        }
        public static PdfWriter GetInstance(Document documento, Stream destino) => new PdfWriter(L.PdfWriter.GetInstance(documento.I, destino), documento, destino);
        public PdfContentByte DirectContent => new PdfContentByte(I.DirectContent);

        /// <summary>La versión del PDF; en un stamper se escribe en la cabecera al cerrar.</summary>
        public void SetPdfVersion(char version)
        {
            if (Stamper != null) Stamper.Version = version;
            else I.PdfVersion = version;
        }

        /// <summary>Si al cerrar el documento se cierra también su flujo.</summary>
        public bool CloseStream { get; set; } = true;
        public PdfImportedPage GetImportedPage(PdfReader reader, int pagina) => new PdfImportedPage(I.GetImportedPage(reader.I, pagina));
    }

    public class PdfCopy : PdfWriter
    {
        public PdfCopy(Document documento, Stream destino) : base(new L.PdfCopy(documento.I, destino), documento, destino) { }
        public void AddPage(PdfImportedPage pagina) => ((L.PdfCopy)I).AddPage(pagina.I);

        /// <summary>Los marcadores del documento, con la estructura de SimpleBookmark.</summary>
        public IList<Dictionary<string, object>> Outlines
        {
            set => I.Outlines = value.Select(d => d as INullValueDictionary<string, object> ?? new NullValueDictionary<string, object>(d)).ToList();
        }
    }

    public class PdfImportedPage
    {
        internal readonly L.PdfImportedPage I;
        internal PdfImportedPage(L.PdfImportedPage i) { I = i; }
    }

    public class PdfContentByte
    {
        internal readonly L.PdfContentByte I;
        internal PdfContentByte(L.PdfContentByte i) { I = i; }
        public void AddTemplate(PdfImportedPage pagina, float a, float b, float c, float d, float e, float f) => I.AddTemplate(pagina.I, a, b, c, d, e, f);
    }

    public class PdfStamper
    {
        internal readonly L.PdfStamper I;
        internal char Version;
        private readonly Stream destino;
        private readonly long inicio;
        private bool cerrado;
        private PdfStamper(long inicio, Stream destino, L.PdfStamper i)
        {
            I = i;
            this.destino = destino;
            this.inicio = inicio;
        }
        public PdfStamper(PdfReader reader, Stream destino) : this(destino.CanSeek ? destino.Position : 0, destino, new L.PdfStamper(reader.I, destino)) { }
        /// <summary>Prepara la firma; el temporal se guarda en memoria, no en rutaTmp.</summary>
        public static PdfStamper CreateSignature(PdfReader reader, Stream destino, char version, string rutaTmp, bool añadir)
            => new PdfStamper(0, destino, L.PdfStamper.CreateSignature(reader.I, destino, version, null, añadir));

        public PdfWriter Writer => new PdfWriter(I.Writer, null, null) { Stamper = this };
        public AcroFields AcroFields => new AcroFields(I.AcroFields);
        public bool FormFlattening { set => I.FormFlattening = value; }

        /// <summary>Valores que se añaden al diccionario info al cerrar.</summary>
        public Dictionary<string, string> MoreInfo { get; set; }
        public PdfSignatureAppearance SignatureAppearance => new PdfSignatureAppearance(I.SignatureAppearance, this);
        public void SetEncryption(byte[] usuario, byte[] propietario, int permisos, bool fuerte) => I.SetEncryption(usuario, propietario, permisos, fuerte);

        /// <summary>Cierra el documento (y su flujo); tras una firma no hace nada.</summary>
        public void Close()
        {
            if (cerrado) return;
            if (MoreInfo != null) I.MoreInfo = new NullValueDictionary<string, string>(MoreInfo);
            I.Close();
            Termina();
        }

        /// <summary>Tras cerrar, escribe la versión pedida en la cabecera y cierra el flujo, como iText 5.</summary>
        internal void Termina()
        {
            cerrado = true;
            if (Version != '\0')
            {
                destino.Position = inicio + "%PDF-1.".Length;
                destino.WriteByte((byte)Version);
            }
            destino.Close();
        }
    }

    public class PdfSignatureAppearance
    {
        internal readonly L.PdfSignatureAppearance I;
        internal readonly PdfStamper Stamper;
        internal PdfSignatureAppearance(L.PdfSignatureAppearance i, PdfStamper stamper) { I = i; Stamper = stamper; }
        public string Contact { get => I.Contact; set => I.Contact = value; }
        public string Reason { get => I.Reason; set => I.Reason = value; }
        public string Location { get => I.Location; set => I.Location = value; }
    }

    public class PdfName
    {
        internal readonly L.PdfName I;
        private PdfName(L.PdfName i) { I = i; }
        public static readonly PdfName ROTATE = new PdfName(L.PdfName.Rotate);
    }

    public class PdfNumber
    {
        internal readonly L.PdfNumber I;
        internal PdfNumber(L.PdfNumber i) { I = i; }
        public PdfNumber(int valor) { I = new L.PdfNumber(valor); }
        public int IntValue => I.IntValue;
    }

    public class PdfDictionary
    {
        internal readonly L.PdfDictionary I;
        internal PdfDictionary(L.PdfDictionary i) { I = i; }
        public PdfNumber GetAsNumber(PdfName clave) { var n = I.GetAsNumber(clave.I); return n == null ? null : new PdfNumber(n); }
        public void Put(PdfName clave, PdfNumber valor) => I.Put(clave.I, valor.I);
    }

    public static class SimpleBookmark
    {
        public static IList<Dictionary<string, object>> GetBookmark(PdfReader reader)
            => L.SimpleBookmark.GetBookmark(reader.I)?.Select(d => (Dictionary<string, object>)d).ToList();

        /// <summary>Suma el desplazamiento a las páginas de los marcadores; una lista nula no hace nada.</summary>
        public static void ShiftPageNumbers(IList<Dictionary<string, object>> lista, int desplazamiento, int[] rango)
        {
            if (lista != null)
                L.SimpleBookmark.ShiftPageNumbers(lista.Cast<INullValueDictionary<string, object>>().ToList(), desplazamiento, rango);
        }
    }

    public class AcroFields
    {
        internal readonly L.AcroFields I;
        internal AcroFields(L.AcroFields i) { I = i; }
        public bool SetField(string nombre, string valor) => I.SetField(nombre, valor);
        public List<string> GetSignatureNames() => new List<string>(I.GetSignatureNames());
        public PdfPKCS7 VerifySignature(string nombre) => new PdfPKCS7(I.VerifySignature(nombre));
    }

    public class ColumnText
    {
        internal readonly L.ColumnText I;
        public ColumnText(PdfContentByte contenido) { I = new L.ColumnText(contenido.I); }
        public void SetSimpleColumn(float llx, float lly, float urx, float ury) => I.SetSimpleColumn(llx, lly, urx, ury);
        public void AddText(Phrase frase) => I.AddText(frase.I);
        public int Go() => I.Go();
    }
}

namespace iTextSharp.text.pdf.security
{
    using System.Security.Cryptography.X509Certificates;
    using S = lgpl::iTextSharp.text.pdf.security;

    public enum CryptoStandard { CMS, CADES }

    public class PdfPKCS7
    {
        internal readonly L.PdfPkcs7 I;
        internal PdfPKCS7(L.PdfPkcs7 i) { I = i; }
        /// <summary>El firmante: el /Name de la firma o, si no lo tiene, el CN de su certificado.</summary>
        public string SignName => I.SignName ?? I.SigningCertificate?.SubjectDN.GetValueList(Org.BouncyCastle.Asn1.X509.X509Name.CN).FirstOrDefault();
    }

    public interface IExternalSignature
    {
        string GetHashAlgorithm();
        string GetEncryptionAlgorithm();
        byte[] Sign(byte[] mensaje);
    }

    /// <summary>Firma con la clave privada del certificado.</summary>
    public class X509Certificate2Signature : IExternalSignature
    {
        private readonly S.X509Certificate2Signature I;
        public X509Certificate2Signature(X509Certificate2 certificado, string algoritmoHash) { I = new S.X509Certificate2Signature(certificado, algoritmoHash); }
        public string GetHashAlgorithm() => I.GetHashAlgorithm();
        public string GetEncryptionAlgorithm() => I.GetEncryptionAlgorithm();
        public byte[] Sign(byte[] mensaje) => I.Sign(mensaje);
    }

    public static class MakeSignature
    {
        /// <summary>Firma CMS separada; cierra el documento firmado.</summary>
        public static void SignDetached(PdfSignatureAppearance apariencia, IExternalSignature firma, ICollection<Org.BouncyCastle.X509.X509Certificate> cadena,
            ICollection<object> crl, object ocsp, object tsa, int tamañoEstimado, CryptoStandard estandar)
        {
            S.MakeSignature.SignDetached(apariencia.I, new Firma(firma), cadena, null, null, null, tamañoEstimado,
                estandar == CryptoStandard.CMS ? S.CryptoStandard.Cms : S.CryptoStandard.Cades);
            apariencia.Stamper.Termina();
        }

        private class Firma : S.IExternalSignature
        {
            private readonly IExternalSignature f;
            public Firma(IExternalSignature firma) { f = firma; }
            public string GetHashAlgorithm() => f.GetHashAlgorithm();
            public string GetEncryptionAlgorithm() => f.GetEncryptionAlgorithm();
            public byte[] Sign(byte[] mensaje) => f.Sign(mensaje);
        }
    }
}
