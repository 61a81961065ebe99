// Stand-in for Zaltanix.Util (the maker's helpers): a coroutine wait picked at random from fixed durations.
using UnityEngine;

namespace Zaltanix.Util
{
    /// <summary>
    /// Holds one WaitForSeconds per given duration and hands out one of them at random.
    /// </summary>
    public class RandomWaitForSeconds
    {
        private readonly WaitForSeconds[] _waits;

        public RandomWaitForSeconds(float[] seconds)
        {
            _waits = new WaitForSeconds[seconds.Length];
            for (int i = 0; i < seconds.Length; i++)
            {
                _waits[i] = new WaitForSeconds(seconds[i]);
            }
        }

        public WaitForSeconds GetRandom()
        {
            return _waits[Random.Range(0, _waits.Length)];
        }
    }
}
