namespace FleetServerManager.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FleetServerManager.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ADDRESS
        {
            get
            {
                return ResourceManager.GetString("ADDRESS", resourceCulture);
            }
        }

        internal static string ALREADY_RUNNING
        {
            get
            {
                return ResourceManager.GetString("ALREADY_RUNNING", resourceCulture);
            }
        }

        internal static string DISCARD_CHANGES
        {
            get
            {
                return ResourceManager.GetString("DISCARD_CHANGES", resourceCulture);
            }
        }

        internal static string GROUP_EDIT
        {
            get
            {
                return ResourceManager.GetString("GROUP_EDIT", resourceCulture);
            }
        }

        internal static string LIC_EXPIRED
        {
            get
            {
                return ResourceManager.GetString("LIC_EXPIRED", resourceCulture);
            }
        }

        internal static string LIC_FILE_ALREADY_EXIST
        {
            get
            {
                return ResourceManager.GetString("LIC_FILE_ALREADY_EXIST", resourceCulture);
            }
        }

        internal static string LIC_FILE_DIALOG_FILTER
        {
            get
            {
                return ResourceManager.GetString("LIC_FILE_DIALOG_FILTER", resourceCulture);
            }
        }

        internal static string LIC_FILE_DIALOG_TITLE
        {
            get
            {
                return ResourceManager.GetString("LIC_FILE_DIALOG_TITLE", resourceCulture);
            }
        }

        internal static string LIC_FILE_FAILED_TO_ADD
        {
            get
            {
                return ResourceManager.GetString("LIC_FILE_FAILED_TO_ADD", resourceCulture);
            }
        }

        internal static string LIC_FILE_FAILED_TO_DELETE
        {
            get
            {
                return ResourceManager.GetString("LIC_FILE_FAILED_TO_DELETE", resourceCulture);
            }
        }

        internal static string LIC_FILE_INVALID
        {
            get
            {
                return ResourceManager.GetString("LIC_FILE_INVALID", resourceCulture);
            }
        }

        internal static string LIC_SELECT_TO_DELETE
        {
            get
            {
                return ResourceManager.GetString("LIC_SELECT_TO_DELETE", resourceCulture);
            }
        }

        internal static string LIC_TRIAL_OVER
        {
            get
            {
                return ResourceManager.GetString("LIC_TRIAL_OVER", resourceCulture);
            }
        }

        internal static string NETWORK_DELETE
        {
            get
            {
                return ResourceManager.GetString("NETWORK_DELETE", resourceCulture);
            }
        }

        internal static string NETWORK_DELETING
        {
            get
            {
                return ResourceManager.GetString("NETWORK_DELETING", resourceCulture);
            }
        }

        internal static string NETWORK_FAILED_CREATE
        {
            get
            {
                return ResourceManager.GetString("NETWORK_FAILED_CREATE", resourceCulture);
            }
        }

        internal static string NETWORK_FAILED_DELETE
        {
            get
            {
                return ResourceManager.GetString("NETWORK_FAILED_DELETE", resourceCulture);
            }
        }

        internal static string NETWORK_FAILED_RETRIEVE_SETTINGS
        {
            get
            {
                return ResourceManager.GetString("NETWORK_FAILED_RETRIEVE_SETTINGS", resourceCulture);
            }
        }

        internal static string NETWORK_FAILED_START
        {
            get
            {
                return ResourceManager.GetString("NETWORK_FAILED_START", resourceCulture);
            }
        }

        internal static string NETWORK_FAILED_STOP
        {
            get
            {
                return ResourceManager.GetString("NETWORK_FAILED_STOP", resourceCulture);
            }
        }

        internal static string NETWORK_STARTING
        {
            get
            {
                return ResourceManager.GetString("NETWORK_STARTING", resourceCulture);
            }
        }

        internal static string NETWORK_STOPPING
        {
            get
            {
                return ResourceManager.GetString("NETWORK_STOPPING", resourceCulture);
            }
        }

        internal static string NEW_NETWORK
        {
            get
            {
                return ResourceManager.GetString("NEW_NETWORK", resourceCulture);
            }
        }

        internal static string PLEASE_WAIT
        {
            get
            {
                return ResourceManager.GetString("PLEASE_WAIT", resourceCulture);
            }
        }

        internal static string PORTS
        {
            get
            {
                return ResourceManager.GetString("PORTS", resourceCulture);
            }
        }

        internal static string SERVER_DELETE
        {
            get
            {
                return ResourceManager.GetString("SERVER_DELETE", resourceCulture);
            }
        }

        internal static string SERVER_EXISTS
        {
            get
            {
                return ResourceManager.GetString("SERVER_EXISTS", resourceCulture);
            }
        }

        internal static string SERVER_FAILED_CONNECT
        {
            get
            {
                return ResourceManager.GetString("SERVER_FAILED_CONNECT", resourceCulture);
            }
        }

        internal static string SERVER_FAILED_DELETE
        {
            get
            {
                return ResourceManager.GetString("SERVER_FAILED_DELETE", resourceCulture);
            }
        }

        internal static string SERVER_FAILED_UPDATE_SETTINGS
        {
            get
            {
                return ResourceManager.GetString("SERVER_FAILED_UPDATE_SETTINGS", resourceCulture);
            }
        }

        internal static string SERVER_LOCAL_STARTING
        {
            get
            {
                return ResourceManager.GetString("SERVER_LOCAL_STARTING", resourceCulture);
            }
        }

        internal static string SERVER_LOCAL_STOPPING
        {
            get
            {
                return ResourceManager.GetString("SERVER_LOCAL_STOPPING", resourceCulture);
            }
        }

        internal static string STATUS_EDIT
        {
            get
            {
                return ResourceManager.GetString("STATUS_EDIT", resourceCulture);
            }
        }

        internal static string USER_EDIT
        {
            get
            {
                return ResourceManager.GetString("USER_EDIT", resourceCulture);
            }
        }
    }
}
