/*
 * Keeps one navigation journal per screen position, created on the first request for that position
 * and reused for the life of the process.
 */
using System.Collections.Generic;

namespace Selrolio.Data.Navigation.Models
{
    public static class JournalManager
    {
        private static readonly Dictionary<int, JournalService> Journals = new Dictionary<int, JournalService>();

        public static JournalService GetInstance(int position)
        {
            if (Journals.ContainsKey(position) == false)
            {
                Journals.Add(position, new JournalService());
            }

            return Journals[position];
        }

    }
}
