/*
 * A Prism module exported to MEF through ModuleExport so the module catalog can load it. Its only
 * work on initialization is a log entry, using the logger that arrives through the importing
 * constructor.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Logging;
using Client.Infrastructure.Services;
using Client.UI.ServerManagerModule.Resources;
using Client.UI.ServerManagerModule;

namespace Client.UI.ServerManagerModule
{
    [ModuleExportAttribute(typeof(ServerManagerModule))]
    public class ServerManagerModule : IModule
    {
        private ILoggerFacade Logger;

        #region DI Constructors

        [ImportingConstructor]
        public ServerManagerModule(ILoggerFacade logger)
        {
            Logger = logger;
        }

        #endregion

        #region IModule Members

        /// <summary>
        /// Prism calls this once when the module loads. Nothing is registered here.
        /// </summary>
        public void Initialize()
        {
            Logger.Log("ServerManagerModule - Initialize",Category.Info,Priority.Medium);
        }


        #endregion
        
    }
}
