/*
 * Keeps a DeskMatrix reference. LoadInitialLayoutFromSettings always returns false and leaves the
 * desk untouched.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskLayoutGenerator
    {
        private readonly int[] _indicesToShuffle;
        private int _indicesToShuffleCount;

        private readonly DeskMatrix _desk;

        public DeskLayoutGenerator(DeskMatrix desk)
        {
            _desk = desk;
            _indicesToShuffleCount = 0;
        }

        /// <summary>
        /// DeskManager.StartNewGame calls this and ignores the result.
        /// </summary>
        public bool LoadInitialLayoutFromSettings()
        {
            return false;
        }
    }
}
