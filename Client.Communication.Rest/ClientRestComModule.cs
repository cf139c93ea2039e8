/*
 * Exposes a Prism module through a MEF export; when Prism initializes it, the module only logs a
 * startup message.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Client.Infrastructure;

namespace Client.Communication.Rest
{
    [ModuleExport(typeof(ClientRestComModule))]
    public class ClientRestComModule : IModule
    {
        /// <summary>
        /// Set by MEF composition, which must happen before Initialize uses it.
        /// </summary>
        [Import]
        public ILoggerFacade Logger;

        #region IModule Members

        public void Initialize()
        {
            Logger.Log("ClientRestComModule - Initialize", Category.Info, Priority.Medium);
        }

        #endregion
    }

}
