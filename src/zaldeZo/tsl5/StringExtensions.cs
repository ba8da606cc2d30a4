using System;
using System.Text;

namespace tsl5.Extensiones
{
    public static class StringExtensions
    {
        // Caracteres de HP Roman-8 de 0xA1 a 0xFE
        private const string Roman8 = "ÀÂÈÊËÎÏ´ˋˆ¨˜ÙÛ₤¯Ýý°ÇçÑñ¡¿¤£¥§ƒ¢âêôûáéóúàèòùäëöüÅîØÆåíøæÄìÖÜÉïßÔÁÃãÐðÍÌÓÒÕõŠšÚŸÿÞþ·µ¶¾—¼½ªº«■»±";

        /// <summary>
        /// Convierte un texto leído de un fichero HP Roman-8 (un carácter por byte) a sus caracteres reales
        /// </summary>
        /// <param name="texto">Texto en Roman-8</param>
        /// <returns>El texto convertido</returns>
        public static string ConvierteDeRoman8AWindows(this string texto)
        {
            try
            {
                var resultado = new StringBuilder(texto.Length);
                foreach (char c in texto)
                    resultado.Append(c >= '\u00A1' && c <= '\u00FE' ? Roman8[c - 0xA1] : c);
                return resultado.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
