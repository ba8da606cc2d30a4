using System;
using System.Linq;
using zaldeZo;

namespace UnePdfs
{
    /// <summary>
    /// Une los PDF indicados en el primero de los argumentos y muestra su número de páginas:
    /// UnePdfs.exe unido.pdf a.pdf b.pdf ...
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            PdfTools.UnePdfsITS(args.Skip(1).ToArray(), args[0]);
            Console.WriteLine(PdfTools.ObtieneNumeroPaginasPDF(args[0]));
        }
    }
}
