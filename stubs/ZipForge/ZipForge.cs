// Stand-in for ComponentAce ZipForge, which no registry serves.
// Only the members zaldeZo's UtilsPdf calls; it hands on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using ComponentAce.Compression.Archiver;

namespace ComponentAce.Compression.Archiver
{
    /// <summary>Una entrada del archivo: su nombre y la carpeta en que se guardó.</summary>
    public class ArchiveItem
    {
        public string FileName { get; set; }
        public string StoredPath { get; set; }
    }
}

namespace ComponentAce.Compression.ZipForge
{
    public class ZipForge : IDisposable
    {
        private ZipArchive archivo;
        private ZipArchiveEntry[] encontradas;
        private int siguiente;

        public string FileName { get; set; }
        public string BaseDir { get; set; }

        public void OpenArchive() => archivo = ZipFile.OpenRead(FileName);

        public bool FindFirst(string mascara, ref ArchiveItem item)
        {
            encontradas = archivo.Entries.Where(e => e.Name.Length > 0 && Cumple(e.Name, mascara)).ToArray();
            siguiente = 0;
            return FindNext(ref item);
        }

        public bool FindNext(ref ArchiveItem item)
        {
            if (siguiente >= encontradas.Length) return false;
            string ruta = encontradas[siguiente++].FullName;
            item.FileName = Path.GetFileName(ruta);
            item.StoredPath = Path.GetDirectoryName(ruta);
            return true;
        }

        /// <summary>Extrae las entradas cuyo nombre cumple la máscara bajo BaseDir, en su carpeta guardada.</summary>
        public void ExtractFiles(string mascara)
        {
            foreach (var entrada in archivo.Entries.Where(e => e.Name.Length > 0 && Cumple(e.Name, mascara)))
            {
                string destino = Path.Combine(BaseDir, entrada.FullName);
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                entrada.ExtractToFile(destino, true);
            }
        }

        public void CloseArchive() => archivo?.Dispose();

        public void Dispose() => CloseArchive();

        private static bool Cumple(string nombre, string mascara)
        {
            if (mascara == "*.*") return true;
            return Regex.IsMatch(nombre, "^" + Regex.Escape(mascara).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }
    }
}
