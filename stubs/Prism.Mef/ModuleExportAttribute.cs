// Stand-in for Prism 6 (Prism.Mef, Prism.Mef.Modularity): exports a module class to MEF as an IModule.
using System;
using System.ComponentModel.Composition;
using Prism.Modularity;

namespace Prism.Mef.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
        }
    }
}
