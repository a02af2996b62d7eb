namespace TrackIS.Manager.Properties
{
    /// <summary>
    /// The manager's own images (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Built on first use; the same ResourceManager then serves every later lookup.
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("TrackIS.Manager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap save_32x32
        {
            // Null when Resources.resx has no entry of this name.
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("save_32x32"))); }
        }
    }
}
