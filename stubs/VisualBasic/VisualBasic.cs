// Stand-in for the Visual Basic runtime (Microsoft.VisualBasic), which Debian's Mono lacks.
// Only the members zaldeZo calls: MsgBox hands on to System.Windows.Forms.MessageBox, the file functions
// to a StreamReader over the ANSI code page 1252, as VB reads text on Windows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
    [Flags]
    public enum MsgBoxStyle { YesNo = 4, Critical = 16, Question = 32, Exclamation = 48 }

    public enum MsgBoxResult { No = 7 }

    public enum OpenMode { Input = 1 }

    public enum OpenAccess { Read = 1 }

    public enum OpenShare { Default = -1 }

    public static class Interaction
    {
        /// <summary>Muestra un mensaje con los botones e icono del estilo y devuelve el botón pulsado.</summary>
        public static MsgBoxResult MsgBox(object Prompt, MsgBoxStyle Buttons, object Title)
        {
            return (MsgBoxResult)MessageBox.Show(Convert.ToString(Prompt), Convert.ToString(Title),
                (MessageBoxButtons)((int)Buttons & 0xF), (MessageBoxIcon)((int)Buttons & 0x70));
        }
    }

    public static class FileSystem
    {
        private static readonly Dictionary<int, StreamReader> Ficheros = new Dictionary<int, StreamReader>();

        public static int FreeFile()
        {
            int n = 1;
            while (Ficheros.ContainsKey(n)) n++;
            return n;
        }

        public static void FileOpen(int FileNumber, string FileName, OpenMode Mode, OpenAccess Access, OpenShare Share, int RecordLength)
        {
            Ficheros.Add(FileNumber, new StreamReader(FileName, Encoding.GetEncoding(1252), false));
        }

        public static bool EOF(int FileNumber) => Ficheros[FileNumber].EndOfStream;

        public static string LineInput(int FileNumber) => Ficheros[FileNumber].ReadLine();

        public static void FileClose(params int[] FileNumbers)
        {
            foreach (int n in FileNumbers)
            {
                Ficheros[n].Close();
                Ficheros.Remove(n);
            }
        }
    }

    public static class Conversion
    {
        public static double Int(double Number) => Math.Floor(Number);
    }

    public static class DateAndTime
    {
        public static DateTime Now => DateTime.Now;
    }
}
