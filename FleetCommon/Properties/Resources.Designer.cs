namespace FleetCommon.Properties
{
    /// <summary>
    /// The strings of Resources.resx, written by hand in the form the resource generator gives.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("FleetCommon.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static string LOG_GENERAL
        {
            get
            {
                return ResourceManager.GetString("LOG_GENERAL");
            }
        }

        public static string LOG_GPS
        {
            get
            {
                return ResourceManager.GetString("LOG_GPS");
            }
        }

        public static string LOG_TEXT
        {
            get
            {
                return ResourceManager.GetString("LOG_TEXT");
            }
        }

        public static string LOG_VIDEO
        {
            get
            {
                return ResourceManager.GetString("LOG_VIDEO");
            }
        }

        public static string LOG_VOICE
        {
            get
            {
                return ResourceManager.GetString("LOG_VOICE");
            }
        }

        public static string LOG_VOICE_PTT
        {
            get
            {
                return ResourceManager.GetString("LOG_VOICE_PTT");
            }
        }
    }
}
