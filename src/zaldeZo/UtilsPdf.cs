using System;
using System.IO;
using ComponentAce.Compression.ZipForge;
using Microsoft.VisualBasic;
using System.Diagnostics;
using ComponentAce.Compression.Archiver;

namespace zaldeZo
{
    public class UtilsPdf
    {
        
        public UtilsPdf()
        {
        }
        

        public static void VisualizaPdfZip(string FicheroZip, string RutaTmp, ZipForge zFichero = null)
        {
            string Visualizar = "";
            try
            {
                if (zFichero == null)
                    zFichero = new ZipForge();
                zFichero.FileName = FicheroZip;
                zFichero.OpenArchive();
                while (true)
                {
                    try
                    {
                        if (Directory.Exists(RutaTmp))
                            Directory.Delete(RutaTmp, true);
                        break;
                    }
                    catch (Exception)
                    {
                        if (Interaction.MsgBox("Atención, el fichero " + Path.GetFileNameWithoutExtension(FicheroZip) + " está en uso. Si desea reintentar, cierre la aplicación que lo tiene abierto primero. ¿Desea reintentar?)", MsgBoxStyle.YesNo | MsgBoxStyle.Question, "¡Atención") == MsgBoxResult.No)
                            return;
                    }
                }
                Directory.CreateDirectory(RutaTmp);
                var archiveItem = new ArchiveItem();
                if (zFichero.FindFirst("*.*", ref archiveItem))
                {
                    Visualizar = Path.Combine(RutaTmp, Path.GetFileName(archiveItem.FileName));
                    do
                    {
                        if (!QuedaDentro(RutaTmp, Path.Combine(archiveItem.StoredPath ?? "", archiveItem.FileName)))
                            continue;
                        zFichero.BaseDir = RutaTmp;
                        zFichero.ExtractFiles(archiveItem.FileName);
                    }
                    while (zFichero.FindNext(ref archiveItem));
                }
                zFichero.CloseArchive();
                zFichero.Dispose();
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + Visualizar + "\"") : new ProcessStartInfo(Visualizar));
            }
            catch (Exception ex)
            {
                Interaction.MsgBox(ex.Message + "\r\n" + ex.StackTrace, MsgBoxStyle.Exclamation, "Error");
            }
            finally
            {
                zFichero?.Dispose();
            }
        }

        private static bool QuedaDentro(string rutaBase, string rutaEntrada)
        {
            string baseCompleta = Path.GetFullPath(rutaBase).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string destino = Path.GetFullPath(Path.Combine(rutaBase, rutaEntrada));
            return destino.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }
    }
}
