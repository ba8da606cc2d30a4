using System;
using System.IO;

namespace tsl5
{
    public class Utilidades
    {
        /// <summary>
        /// Devuelve un nombre de fichero aleatorio nuevo en la carpeta temporal
        /// </summary>
        /// <param name="extension">Extensión del fichero, sin punto</param>
        /// <returns>Ruta completa del fichero</returns>
        public static string ObtieneFicheroAleatorio(string extension)
        {
            try
            {
                return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
