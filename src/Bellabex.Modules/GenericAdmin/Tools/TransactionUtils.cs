/*
 * Creates a scope that joins the ambient transaction or starts one, with read-committed isolation.
 */
using System;
using System.Transactions;

namespace Bellabex.Modules.GenericAdmin.Tools
{
    public static class TransactionUtils
    {
        public static TransactionScope CreateTransactionScope(TimeSpan timeout)
        {
            // The machine-wide maximum may cap the timeout;
            // GenericUpdateManager.ConfigureTransactionTimeout raises it.
            return new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted, Timeout = timeout });
        }
    }
}
