/*
 * Wraps a Stopwatch. Start clears any earlier count, so MilliSeconds gives the time since the
 * latest Start and stops growing after Stop.
 */
using System.Diagnostics;

namespace Mobilus.Helper
{
    public class HiResTimer
    {
        private readonly Stopwatch watch = new Stopwatch();

        public void Start()
        {
            watch.Reset();
            watch.Start();
        }

        public void Stop()
        {
            watch.Stop();
        }

        public long MilliSeconds
        {
            get { return watch.ElapsedMilliseconds; }
        }
    }
}
