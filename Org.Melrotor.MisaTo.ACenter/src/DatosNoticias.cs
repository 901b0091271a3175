using System.Collections.Generic;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// News that a theme plugin hands the main window: a title and its items.
    /// </summary>
    public class DatosNoticias
    {
        public string Titulo;
        public List<Dictionary<string, string>> Datos;
    }
}
