extern alias lgpl;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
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

        [Fact]
        public void UnePdfsConservandoBookmark_DesplazaLosMarcadoresYAñadeUnoPorFichero()
        {
            string a = Pdf("a.pdf", true, "A1", "A2"), b = Pdf("b.pdf", true, "B1");
            string sin = Path.Combine(carpeta, "sin.pdf"), con = Path.Combine(carpeta, "con.pdf");
            PdfTools.UnePdfsConservandoBookmark(new[] { a, b }, sin);
            Assert.Equal(new[] { "Marca A1@1", "Marca A2@2", "Marca B1@3" }, Marcadores(sin));
            PdfTools.UnePdfsConservandoBookmark(new[] { a, Pdf("c.pdf", false, "C1"), b }, new[] { "", "Fichero C", "Fichero B" }, con);
            Assert.Equal(new[] { "Marca A1@1", "Marca A2@2", "Fichero C@3", "Fichero B@4", "Marca B1@4" }, Marcadores(con));
            Assert.Equal(4, PdfTools.ObtieneNumeroPaginasPDF(con));
        }

        [Fact]
        public void ConvierteAPDFX_EscribeLaVersion13()
        {
            string destino = Path.Combine(carpeta, "v13.pdf");
            PdfTools.ConvierteAPDFX(Pdf("a.pdf", false, "uno"), destino);
            Assert.Equal('3', Ayuda.Lee(destino).PdfVersion);
            Assert.Contains("uno", Ayuda.Texto(destino));
        }

        [Fact]
        public void RotarPdf_SumaLosGradosALaRotacionDeCadaPagina()
        {
            string origen = Pdf("a.pdf", false, "uno", "dos"), girado = Path.Combine(carpeta, "girado.pdf"), final = Path.Combine(carpeta, "final.pdf");
            PdfTools.RotarPdf(origen, girado, 90);
            PdfTools.RotarPdf(girado, final, 270);
            var reader = Ayuda.Lee(girado);
            Assert.Equal(new[] { 90, 90 }, new[] { reader.GetPageRotation(1), reader.GetPageRotation(2) });
            Assert.Equal(0, Ayuda.Lee(final).GetPageRotation(2));
        }

        [Fact]
        public void UnePdfsConBookmarkYMergePdfFiles_UnCapituloPorFichero()
        {
            string a = Pdf("a.pdf", false, "A1", "A2"), b = Pdf("b.pdf", false, "B1");
            foreach (var une in new System.Func<string[], string, bool>[] { PdfTools.UnePdfsConBookmark, PdfTools.MergePdfFiles })
            {
                string destino = Path.Combine(carpeta, Path.GetRandomFileName() + ".pdf");
                Assert.True(une(new[] { a, b }, destino));
                Assert.Equal(3, PdfTools.ObtieneNumeroPaginasPDF(destino));
                Assert.Equal(new[] { "1. A.PDF@1", "2. B.PDF@3" }, Marcadores(destino));
                Assert.Contains("B1", Ayuda.Texto(destino));
                Assert.False(une(new[] { a }, Path.Combine(carpeta, "uno.pdf")));
            }
        }

        [Fact]
        public void UnePdfsITS_UneDesdeRutasListasFlujosYBytesInclusoProtegidos()
        {
            string a = Pdf("a.pdf", false, "A1", "A2"), protegido = Path.Combine(carpeta, "p.pdf");
            PdfTools.AseguraPDF(Pdf("b.pdf", false, "B1"), protegido, "", "propietario", 0);
            var rutas = new[] { a, protegido };
            var destinos = Enumerable.Range(0, 4).Select(i => Path.Combine(carpeta, "u" + i + ".pdf")).ToArray();
            PdfTools.UnePdfsITS(rutas, destinos[0]);
            PdfTools.UnePdfsITS(new ArrayList(rutas), destinos[1]);
            PdfTools.UnePdfsITS(rutas.Select(r => (Stream)new MemoryStream(File.ReadAllBytes(r))).ToArray(), destinos[2]);
            PdfTools.UnePdfsITS(rutas.Select(File.ReadAllBytes).ToArray(), destinos[3]);
            var flujos = new[] { ((MemoryStream)PdfTools.UnePdfsITS(rutas)).ToArray(),
                PdfTools.UnePdfsITS(rutas.Select(r => (Stream)new MemoryStream(File.ReadAllBytes(r))).ToArray()).ToArray() };
            foreach (var texto in destinos.Select(Ayuda.Texto).Concat(flujos.Select(f => Ayuda.Texto(f, carpeta))))
                Assert.Equal(new[] { "A1", "A2", "B1" }, texto.Split('\f').Select(t => t.Trim()).Where(t => t != "").ToArray());
        }

        [Fact]
        public void RecortaPDF_DejaSoloElRango()
        {
            string destino = Path.Combine(carpeta, "recorte.pdf");
            PdfTools.RecortaPDF(Pdf("a.pdf", false, "P1", "P2", "P3"), destino, 2, 3);
            string texto = Ayuda.Texto(destino);
            Assert.Equal(2, PdfTools.ObtieneNumeroPaginasPDF(destino));
            Assert.DoesNotContain("P1", texto);
            Assert.Contains("P3", texto);
        }

        [Fact]
        public void InsertarImagenenDocumentoITS_ColocaLaImagenEnLaPagina()
        {
            string imagen = Path.Combine(carpeta, "punto.png"), destino = Path.Combine(carpeta, "imagen.pdf");
            using (var mapa = new System.Drawing.Bitmap(20, 10)) mapa.Save(imagen, System.Drawing.Imaging.ImageFormat.Png);
            var documento = new iTextSharp.text.Document();
            iTextSharp.text.pdf.PdfWriter.GetInstance(documento, new FileStream(destino, FileMode.Create));
            documento.Open();
            PdfTools.InsertarImagenenDocumentoITS(documento, imagen, 100, 200, 50);
            documento.Close();
            // 20x10 píxeles al 50%: 144 ppp
            Assert.Matches(@"image\s+20\s+10\s.*\s144\s+144\s", Ayuda.Ejecuta("pdfimages", "-list \"" + destino + "\""));
        }

        [Fact]
        public void RellenaFormularioPDF_RellenaAplanaEIgnoraCamposDesconocidos()
        {
            string formulario = Ayuda.CreaFormulario(Path.Combine(carpeta, "f.pdf"));
            var valores = new Hashtable { ["Nombre"] = "Ana", ["Ciudad"] = "Soria", ["NoExiste"] = "x" };
            string plano = Path.Combine(carpeta, "plano.pdf"), abierto = Path.Combine(carpeta, "abierto.pdf");
            PdfTools.RellenaFormularioPDF(formulario, plano, valores);
            Assert.Empty(Ayuda.Lee(plano).AcroFields.Fields);
            Assert.Contains("Soria", Ayuda.Texto(plano));
            PdfTools.RellenaFormularioPDF(formulario, abierto, "Nombre:Ana|Ciudad:Soria", false);
            Assert.Equal("Soria", Ayuda.Lee(abierto).AcroFields.GetField("Ciudad"));
            var bytes = PdfTools.RellenaFormularioPDF(File.ReadAllBytes(formulario), valores, false);
            Assert.Equal("Ana", new P.PdfReader(bytes).AcroFields.GetField("Nombre"));
            var tabla = new System.Data.DataTable();
            tabla.Columns.Add("Nombre");
            tabla.Rows.Add("Ana");
            tabla.Rows.Add("Luis");
            string texto = Ayuda.Texto(PdfTools.RellenaFormularioPDF(formulario, tabla), carpeta);
            Assert.True(texto.IndexOf("Ana") < texto.IndexOf("Luis"));
        }

        [Fact]
        public void AñadePropiedadesAPdf_GuardaLasPropiedadesEnElInfo()
        {
            string pdf = Pdf("a.pdf", false, "uno");
            PdfTools.AñadePropiedadesAPdf(pdf, new Hashtable { ["Expediente"] = "42" });
            Assert.Equal("42", Ayuda.Lee(pdf).Info["Expediente"]);
            var flujo = PdfTools.AñadePropiedadesAPdf(new MemoryStream(File.ReadAllBytes(pdf)), new Hashtable { ["Cliente"] = "Ana" });
            var info = new P.PdfReader(flujo.ToArray()).Info;
            Assert.Equal("Ana", info["Cliente"]);
            Assert.Equal("42", info["Expediente"]);
        }

        [Fact]
        public void ObtieneImagenDePagina_DevuelveLaPaginaPedidaComoPng()
        {
            string pdf = Pdf("a.pdf", false, "uno", "dos");
            var pagina2 = PdfTools.ObtieneImagenDePagina(pdf, 2, 300);
            using (var imagen = new System.Drawing.Bitmap(pagina2))
                Assert.Equal(300, System.Math.Max(imagen.Width, imagen.Height));
            Assert.Equal(PdfTools.ObtieneImagenDePagina(Pdf("b.pdf", false, "dos"), 1, 300).ToArray(), pagina2.ToArray());
            Assert.NotEqual(PdfTools.ObtieneImagenDePagina(pdf, 1, 300).ToArray(), pagina2.ToArray());
        }

        [Fact]
        public void InsertaFicheroRTFTSenDocumentoITS_EscribeElTextoRoman8ConSusEstilos()
        {
            // "Se{\b\ñor} {\i\está} {\ul\aquí}" en HP Roman-8: ñ = B7, á = C4, í = D5
            string fichero = Path.Combine(carpeta, "texto.rtfts"), destino = Path.Combine(carpeta, "rtf.pdf");
            var latin1 = System.Text.Encoding.GetEncoding(28591);
            File.WriteAllBytes(fichero, latin1.GetBytes("Se{\\b\\\u00b7or} {\\i\\est\u00c4} {\\ul\\aqu\u00d5}\r\nfin\r\n"));
            var documento = new iTextSharp.text.Document();
            var escritor = iTextSharp.text.pdf.PdfWriter.GetInstance(documento, new FileStream(destino, FileMode.Create));
            documento.Open();
            PdfTools.InsertaFicheroRTFTSenDocumentoITS(escritor, fichero, 36, 36, 560, 800);
            documento.Close();
            Assert.Contains("Señor está aquí", Ayuda.Texto(destino));
            string fuentes = Ayuda.Ejecuta("pdffonts", "\"" + destino + "\"");
            Assert.Contains("Courier-Bold", fuentes);
            Assert.Contains("Courier-Oblique", fuentes);
        }

        private static X509Certificate2 Certificado()
        {
            var generador = new RsaKeyPairGenerator();
            generador.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var claves = generador.GenerateKeyPair();
            var nombre = new X509Name("CN=Firmante de Prueba");
            var certificado = new X509V3CertificateGenerator();
            certificado.SetSerialNumber(BigInteger.One);
            certificado.SetIssuerDN(nombre);
            certificado.SetSubjectDN(nombre);
            certificado.SetNotBefore(System.DateTime.UtcNow.AddDays(-1));
            certificado.SetNotAfter(System.DateTime.UtcNow.AddYears(1));
            certificado.SetPublicKey(claves.Public);
            var almacen = new Pkcs12StoreBuilder().Build();
            almacen.SetKeyEntry("firma", new AsymmetricKeyEntry(claves.Private),
                new[] { new X509CertificateEntry(certificado.Generate(new Asn1SignatureFactory("SHA256WithRSA", claves.Private))) });
            var pfx = new MemoryStream();
            almacen.Save(pfx, "clave".ToCharArray(), new SecureRandom());
            return new X509Certificate2(pfx.ToArray(), "clave", X509KeyStorageFlags.Exportable);
        }

        [Fact]
        public void FirmaPDF_FirmaYObtieneFirmantesPDFFirmadoNombraAlFirmante()
        {
            string origen = Pdf("a.pdf", false, "uno");
            foreach (var clave in new[] { null, "propietario" })
            {
                string destino = Path.Combine(carpeta, Path.GetRandomFileName() + ".pdf");
                using (var entrada = File.OpenRead(origen))
                using (var salida = new FileStream(destino, FileMode.Create))
                    PdfTools.FirmaPDF(Certificado(), clave, entrada, salida, "Prueba", "yo", "Soria", carpeta);
                Assert.Equal(new[] { "Firmante de Prueba" }, PdfTools.ObtieneFirmantesPDFFirmado(destino));
                Assert.Equal(clave != null, Ayuda.Lee(destino).IsEncrypted());
            }
            string firmado = Path.Combine(carpeta, "firmado.pdf");
            var stamper = iTextSharp.text.pdf.PdfStamper.CreateSignature(new iTextSharp.text.pdf.PdfReader(origen), new FileStream(firmado, FileMode.Create), '\0', carpeta, false);
            PdfTools.FirmaPDF(Certificado(), stamper, "Prueba", "yo", "Soria");
            stamper.Close();
            Assert.Equal(new[] { "Firmante de Prueba" }, PdfTools.ObtieneFirmantesPDFFirmado(firmado));
        }
    }
}
