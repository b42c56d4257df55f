namespace Selrolio.Core.Annotations
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Indicates that the method raises PropertyChanged for the property named by its argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
