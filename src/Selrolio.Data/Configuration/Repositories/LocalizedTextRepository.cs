/*
 * Owns one SelrolioContext, created in the constructor and released through the standard dispose
 * pattern, and uses it to list the cultures that appear in stored localized texts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Domain;

namespace Selrolio.Data.Configuration.Repositories
{
    public class LocalizedTextRepository : IDisposable
    {
        private readonly SelrolioContext _context;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _context.Dispose();
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        public LocalizedTextRepository()
        {
            _context = new SelrolioContext();
            
        }

        public List<CultureInfo> GetDistinctCultures()
        {
            // Culture strings are loaded, made distinct in memory, then turned into CultureInfo
            // objects; a name the CultureInfo constructor does not recognize makes the call throw.
            return _context.LocalizedTexts.Select(t => t.Culture).ToList().Distinct().ToList().Select(c => new CultureInfo(c)).ToList();
        }
    }
}
