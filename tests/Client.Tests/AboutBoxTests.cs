/*
 * Checks that AboutBoxInfo.ScanAssemblies, given a logger, fills AssembliesInfosStruct with the
 * client and test assemblies and their versions, and leaves out every assembly loaded from the
 * global assembly cache.
 */
using System;
using System.Linq;
using Client.Infrastructure;
using Client.UI.AboutBoxModule.Models;
using Xunit;

namespace Client.Tests
{
    public class AboutBoxTests
    {
        [Fact]
        public void ScanAssembliesListsTheClientsAssembliesButNotTheGacs()
        {
            AboutBoxInfo info = new AboutBoxInfo();

            info.ScanAssemblies(new ListLogger());

            AboutBoxInfo.AssemblyDetails infrastructure = info.AssembliesInfosStruct.Single(a => a.assemblyName == "Client.Infrastructure");
            Assert.Equal(typeof(ViewModelBase).Assembly.GetName().Version.ToString(), infrastructure.version);
            Assert.Equal(typeof(FactAttribute).Assembly.GetName().Version.ToString(), info.AssembliesInfosStruct.Single(a => a.assemblyName == "xunit.core").version);
            Assert.Contains(info.AssembliesInfosStruct, a => a.assemblyName == "Microsoft.Practices.Prism");
            // The GAC names are read from the same AppDomain when the assertions run, and NotEmpty
            // makes sure the exclusion check below cannot pass for lack of names.
            string[] gac = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GlobalAssemblyCache).Select(a => a.GetName().Name).ToArray();
            Assert.NotEmpty(gac);
            Assert.DoesNotContain(info.AssembliesInfosStruct, a => gac.Contains(a.assemblyName));
        }
    }
}
