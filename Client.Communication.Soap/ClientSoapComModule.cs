/*
 * A Prism module exported through MEF for SOAP communication; MEF fills Logger through its Import,
 * and Initialize does nothing but write an info entry to that log.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace Client.Communication.Soap
{
    [ModuleExport(typeof(ClientSoapComModule))]
    public class ClientSoapComModule : IModule
    {
        [Import]
        public ILoggerFacade Logger;

        #region IModule Members

        public void Initialize()
        {
            Logger.Log("ClientSoapComModule - Initialize", Category.Info, Priority.Medium);
        }

        #endregion
    }
}
