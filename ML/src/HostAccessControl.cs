/*
 * Registers this component as the ILogLevelManager service in its site's container while sited,
 * and reports logging enabled when the site supplies an ISignature.
 */
using System.ComponentModel;
using System.IO.Ports;

using static M.Utils;
using M;
using N8I.Services;
using cns = N8I.Services.ConcreteServices;
using nsi = N8I.Services;
using sys = System.ComponentModel.Design;
using L = RemoteLib.Log;

using static K33.Utils;
using K33;

namespace ML
{
    public partial class HostAccessControl : Component, nsi.ILogLevelManager
    {
        public HostAccessControl() { }
        public HostAccessControl(IContainer Container) => Container.Add(this);

        public override ISite Site
        {
            get => base.Site;
            set
            {
                // Drop the registration from the old site first so it doesn't outlive the switch.
                if (Site != null) Site.Optionally<sys.IServiceContainer>(sc => sc.RemoveService(typeof(nsi.ILogLevelManager)));
                base.Site = value;
                if (Site != null) Site.Require<sys.IServiceContainer>(sc => sc.AddService(typeof(nsi.ILogLevelManager), this));
            }
        }

        /// <summary>
        /// The scope is ignored; every scope gets the same answer.
        /// </summary>
        bool nsi.ILogLevelManager.IsEnabled(string strScope) => Site.GetService<nsi.ISignature>() != null;
    }
}
