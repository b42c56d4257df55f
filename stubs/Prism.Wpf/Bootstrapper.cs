// Stand-in for Prism 6 (Prism.Wpf): the base of the bootstrappers that build the shell.
using System.Windows;

namespace Prism
{
    public abstract class Bootstrapper
    {
        protected DependencyObject Shell { get; set; }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        public void Run()
        {
            Run(true);
        }

        public abstract void Run(bool runWithDefaultConfiguration);
    }
}
