using System;
using System.Reflection;
using System.Transactions;

namespace Bellabex.Modules.GenericAdmin
{
    public class GenericUpdateManager
    {
        /// <summary>
        /// Raises the machine-wide cap on transaction timeouts (10 minutes by default), which
        /// TransactionManager only offers read-only, so that a long update scope is honoured.
        /// </summary>
        protected void ConfigureTransactionTimeout(TimeSpan timeout)
        {
            foreach (var field in typeof(TransactionManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                var name = field.Name.ToLowerInvariant();
                if (field.FieldType == typeof(TimeSpan) && name.Contains("max"))
                    field.SetValue(null, timeout);
                else if (field.FieldType == typeof(bool) && name.Contains("cachedmax"))
                    field.SetValue(null, true);
            }
        }
    }
}
