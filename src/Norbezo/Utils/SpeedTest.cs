/*
 * Micro-benchmark that runs an action for Times rounds of Iterations calls each. Every round is
 * timed by its own Stopwatch, and the results are reported as minimum, maximum and mean round time
 * in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Norbezo.Utils
{
    [DebuggerDisplay("Average = {Average}")]
    class SpeedTest
    {
        public int Iterations { get; set; }
        public int Times { get; set; }
        public List<Stopwatch> Watches { get; set; }
        public Action Function { get; set; }
        /// <summary>
        /// Before Test has run, the list is empty and these LINQ aggregates throw.
        /// </summary>
        public long Min { get { return Watches.Min(s => s.ElapsedMilliseconds); } }
        public long Max { get { return Watches.Max(s => s.ElapsedMilliseconds); } }
        public double Average { get { return Watches.Average(s => s.ElapsedMilliseconds); } }

        public SpeedTest(Action func)
        {
            // The defaults give 10 rounds of 100000 calls, one million calls in all.
            Times = 10;
            Iterations = 100000;
            Function = func;
            Watches = new List<Stopwatch>();
        }

        public void Test()
        {
            // Earlier rounds are cleared so the statistics reflect only the latest run.
            Watches.Clear();
            for (int i = 0; i < Times; i++)
            {
                var watch = Stopwatch.StartNew();
                for (int it = 0; it < Iterations; it++)
                {
                    Function();
                }
                watch.Stop();
                Watches.Add(watch);
            }
        }
    }
}
