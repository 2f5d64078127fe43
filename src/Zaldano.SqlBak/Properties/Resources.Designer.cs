namespace Zaldano.SqlBak.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("Zaldano.SqlBak.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        internal static Bitmap Envelope
        {
            get { return (Bitmap)ResourceManager.GetObject("Envelope"); }
        }
    }
}
