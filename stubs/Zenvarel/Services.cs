// Stand-in for the maker's framework (ZENVAREL): application services, events and logging.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using NLog;
using NLog.LayoutRenderers.Wrappers;

namespace ZENVAREL
{
    public static class EventHelper
    {
        public static void Dispatch(EventHandler Handler, object Sender)
        {
            Handler?.Invoke(Sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The address of the vendor's update and bug-report server, from the application's
    /// configuration (appSettings key VendorServer).
    /// </summary>
    static class VendorServer
    {
        public static Uri Address
        {
            get
            {
                string strAddress = ConfigurationManager.AppSettings["VendorServer"];
                return string.IsNullOrEmpty(strAddress) ? null : new Uri(strAddress);
            }
        }
    }
}

namespace ZENVAREL.Services
{
    public static class AppServices
    {
        static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();

        /// <summary>
        /// The application's id: the name of its storage folder and registry key.
        /// </summary>
        public static string Id { get; private set; }

        /// <summary>
        /// Sets the application id. With bPerVersion, each product version keeps its own storage.
        /// </summary>
        public static void SetId(string strId, bool bPerVersion)
        {
            Id = bPerVersion ? strId + " " + Application.ProductVersion : strId;
        }

        public static void Register<T>(T Service)
        {
            lock (s_Services)
            {
                s_Services[typeof(T)] = Service;
            }
        }

        /// <summary>
        /// Hands the registered service to Action; throws when none is registered.
        /// </summary>
        public static void Require<T>(Action<T> Action)
        {
            object Service;
            lock (s_Services)
            {
                if (!s_Services.TryGetValue(typeof(T), out Service))
                    throw new InvalidOperationException("No " + typeof(T).Name + " service is registered.");
            }
            Action((T)Service);
        }
    }

    /// <summary>
    /// Renders its inner layout in the invariant culture.
    /// </summary>
    public class InvariantCultureLayoutRendererWrapper : WrapperLayoutRendererBase
    {
        protected override string RenderInner(LogEventInfo logEvent)
        {
            CultureInfo Culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                return base.RenderInner(logEvent);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = Culture;
            }
        }

        protected override string Transform(string text)
        {
            return text;
        }
    }
}
