// Stand-in for iTextSharp 5 (namespace iTextSharp.text), which no registry serves.
// Only the members zaldeZo's PdfTools calls; each hands on to iTextSharp.LGPLv2.Core (extern alias lgpl).
extern alias lgpl;
using iTextSharp.text.pdf;
using L = lgpl::iTextSharp.text;

namespace iTextSharp.text
{
    /// <summary>Un elemento que se puede añadir a un Document.</summary>
    public interface IElement { }

    public class Rectangle
    {
        internal readonly L.Rectangle I;
        internal Rectangle(L.Rectangle i) { I = i; }
        public float Width => I.Width;
        public float Height => I.Height;
    }

    public class Document
    {
        internal readonly L.Document I;
        internal PdfWriter Escritor;
        public Document() { I = new L.Document(); }
        public Document(Rectangle tamaño) { I = new L.Document(tamaño.I); }
        public Document(Rectangle tamaño, float izquierda, float derecha, float arriba, float abajo) { I = new L.Document(tamaño.I, izquierda, derecha, arriba, abajo); }
        public void Open() => I.Open();
        /// <summary>Cierra el documento y, salvo CloseStream falso, el flujo de su escritor.</summary>
        public void Close()
        {
            I.Close();
            if (Escritor != null && Escritor.CloseStream) Escritor.Flujo.Close();
        }
        public bool NewPage() => I.NewPage();
        public bool SetPageSize(Rectangle tamaño) => I.SetPageSize(tamaño.I);
        public bool Add(IElement elemento) => I.Add(elemento is Chapter c ? (L.IElement)c.I : ((Image)elemento).I);
        public bool AddAuthor(string autor) => I.AddAuthor(autor);
        public bool AddCreationDate() => I.AddCreationDate();
        public bool AddCreator(string creador) => I.AddCreator(creador);
        public bool AddSubject(string asunto) => I.AddSubject(asunto);
        public bool AddTitle(string titulo) => I.AddTitle(titulo);
        public bool AddKeywords(string claves) => I.AddKeywords(claves);
    }

    public class BaseColor
    {
        internal readonly L.BaseColor I;
        private BaseColor(L.BaseColor i) { I = i; }
        public static readonly BaseColor BLUE = new BaseColor(new L.BaseColor(0, 0, 255));
    }

    public class Font
    {
        public const int NORMAL = L.Font.NORMAL, BOLD = L.Font.BOLD, ITALIC = L.Font.ITALIC, UNDERLINE = L.Font.UNDERLINE;
        internal readonly L.Font I;
        internal Font(L.Font i) { I = i; }
    }

    public static class FontFactory
    {
        public static Font GetFont(string nombre, float tamaño, int estilo) => new Font(L.FontFactory.GetFont(nombre, tamaño, estilo));
        public static Font GetFont(string nombre, float tamaño, int estilo, BaseColor color) => new Font(L.FontFactory.GetFont(nombre, tamaño, estilo, color.I));
    }

    public class Phrase
    {
        internal readonly L.Phrase I;
        internal Phrase(L.Phrase i) { I = i; }
        public Phrase(string texto, Font fuente) { I = new L.Phrase(texto, fuente.I); }
    }

    public class Paragraph : Phrase
    {
        public Paragraph() : base(new L.Paragraph()) { }
        public Paragraph(string texto, Font fuente) : base(new L.Paragraph(texto, fuente.I)) { }
        public bool Add(Phrase frase) => I.Add(frase.I);
    }

    public class Chapter : IElement
    {
        internal readonly L.Chapter I;
        public Chapter(Paragraph titulo, int numero) { I = new L.Chapter((L.Paragraph)titulo.I, numero); }
    }

    public class Image : IElement
    {
        internal readonly L.Image I;
        private Image(L.Image i) { I = i; }
        public static Image GetInstance(string fichero) => new Image(L.Image.GetInstance(fichero));
        public void SetAbsolutePosition(float x, float y) => I.SetAbsolutePosition(x, y);
        public void ScalePercent(float porcentaje) => I.ScalePercent(porcentaje);
    }
}
