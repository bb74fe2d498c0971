/*
 * Seeds a DeskMatrix board when play begins. Play sets the playing flag and starts a coroutine
 * that places random elements and then raises Played. Stop, Pause and Resume only switch the two
 * flags, and Stop also raises Stopped. Each seeded element avoids the match groups of its direct
 * neighbors whenever some prefab allows it. Start calls Play when the persisted IsAutoPlay flag is
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Button = UnityEngine.UI.Button;
using Toggle = UnityEngine.UI.Toggle;

namespace Fentalia
{
    public class BasicGameplay : InspectorPropertiesBehaviour
    {
        [SerializeField]
        private DeskMatrix _deskMatrix;
        [SerializeField]
        private DeskMatrixMover _deskMatrixMover;

        [SerializeField]
        private SimpleElement[] _simpleElementPrefabs;

        /// <summary>
        /// This is an upper bound on seeded elements; fewer are placed if the board runs out of
        /// empty cells first.
        /// </summary>
        [SerializeField]
        private int _initialElementsCount = 5;

        [InspectorPropertyAttribute]
        private bool IsAutoPlay { get { return PlayerPrefsTools.LoadProperty(GetType(), () => IsAutoPlay); } set { PlayerPrefsTools.SaveProperty(GetType(), () => IsAutoPlay, value); } }




        /// <summary>
        /// Raised inside the StartPlay coroutine after seeding; seeding and notification both come
        /// before its first yield, so this happens before Play returns.
        /// </summary>
        public event EventHandler Played;
        public event EventHandler Stopped;


        public bool IsPlaying { get { return _isPlaying; } }
        public bool IsPaused { get { return _isPaused; } }

        // if false - game is already started
        public bool Play()
        {
            if (_isPlaying) { return false; }

            // The flag is set before the coroutine starts, so a Play call made from a Played
            // handler returns false.
            _isPlaying = true;
            StartCoroutine(StartPlay());

            return true;
        }

        // if false - game not started
        public bool Stop()
        {
            if (!_isPlaying) { return false; }

            // Stopping also clears the pause flag, so a later Play starts unpaused; the board
            // contents are left as they are.
            _isPlaying = false;
            _isPaused = false;

            EventTools.Notify(Stopped, this);

            return true;
        }

        // pause game
        public bool Pause()
        {
            if (!_isPlaying) { return false; }
            if (_isPaused) { return false; }

            _isPaused = true;

            return true;
        }

        public bool Resume()
        {
            if (!_isPlaying) { return false; }
            if (!_isPaused) { return false; }

            _isPaused = false;

            return true;
        }

        private void Start()
        {
            if (IsAutoPlay) { Play(); }
        }

        private bool _isPlaying, _isPaused;


        private IEnumerator StartPlay()
        {
            PlaceInitialElements();

            EventTools.Notify(Played, this);

            yield return null;
        }

        // place N elements on board:
        //  random element will be placed in random empty cell
        private void PlaceInitialElements()
        {
            for (int idx = 0; idx < _initialElementsCount; ++idx)
            {
                // random empty cell
                var ei2 = _deskMatrix.RandomEmptyCellIndex2();
                // An invalid index means no empty cell remains, so seeding stops early.
                if (!_deskMatrix.IsValid(ei2)) { break; }

                // match groups of direct neighbors
                var mgs = MatchGroupsOfNeighbors(ei2);
                var allowablePrefabs = new SimpleElement[_simpleElementPrefabs.Length];

                int allowablePrefabsCount = 0;
                for (int p = 0; p < _simpleElementPrefabs.Length; ++p)
                {
                    var prefab = _simpleElementPrefabs[p];
                    // Prefabs whose match group already sits in a direct neighbor are skipped.
                    // Example: groups 0, 1 and 2, with a group-0 left neighbor and a group-2 upper
                    // neighbor, leave only the group-1 prefab. If every group is blocked, the pick
                    // falls back to the full prefab list.
                    if (mgs.Contains(prefab.MatchGroup)) { continue; }

                    allowablePrefabs[allowablePrefabsCount++] = prefab;
                }

                // random element
                var randomPrefab = (allowablePrefabsCount == 0) ?
                    _simpleElementPrefabs.RandomElement() : allowablePrefabs.RandomElement(allowablePrefabsCount);

                // place
                _deskMatrix.AddPrefab(ei2, randomPrefab);
            }
        }


        // neighbors

        private HashSet<int> MatchGroupsOfNeighbors(Index2 index)
        {
            // A set makes two neighbors of the same group count once; board edges and empty
            // neighbor cells yield null and add nothing.
            var mgs = new HashSet<int>();

            // left
            var element = _deskMatrix.LeftElement(index);
            if (element != null) mgs.Add(element.MatchGroup);

            // right
            element = _deskMatrix.RightElement(index);
            if (element != null) mgs.Add(element.MatchGroup);

            // up
            element = _deskMatrix.UpElement(index);
            if (element != null) mgs.Add(element.MatchGroup);

            // down
            element = _deskMatrix.DownElement(index);
            if (element != null) mgs.Add(element.MatchGroup);

            return mgs;
        }
    }
}
