using System.Drawing;

namespace Org.Melrotor.MisaTo.Firma.Properties
{
    /// <summary>
    /// The plugin's images. The art is not part of the sources: each is a blank placeholder of
    /// its size; the buttons' images can be replaced from img/&lt;culture&gt;/ beside the program.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static Bitmap firmar1 { get { return Blank(199, 50); } }
        internal static Bitmap firmar2 { get { return Blank(199, 50); } }
        internal static Bitmap firmar3 { get { return Blank(199, 50); } }
        internal static Bitmap sign1 { get { return Blank(199, 50); } }
        internal static Bitmap sign2 { get { return Blank(199, 50); } }
        internal static Bitmap sign3 { get { return Blank(199, 50); } }
        internal static Bitmap sello1 { get { return Blank(199, 50); } }
        internal static Bitmap sello2 { get { return Blank(199, 50); } }
        internal static Bitmap sello3 { get { return Blank(199, 50); } }
        internal static Bitmap stamp1 { get { return Blank(199, 50); } }
        internal static Bitmap stamp2 { get { return Blank(199, 50); } }
        internal static Bitmap stamp3 { get { return Blank(199, 50); } }
        internal static Bitmap comprobandoelestadodelfiche { get { return Blank(431, 73); } }
        internal static Bitmap espera { get { return Blank(16, 16); } }
        internal static Bitmap no { get { return Blank(16, 16); } }
        internal static Bitmap si { get { return Blank(16, 16); } }
    }
}
