/*
 * Fires the outlet for the level number taken from the scene's level controller, and can first
 * fire every lower-numbered outlet. The number is the controller's animator level number. The
 * exception is an environment node while the current level is number 11, which reads the
 * environment level number from that level instead. Outlets are looked up through an array built
 * in Awake, so Bang depends on Awake having run.
 */
using Klak.Wiring;
using UnityEngine;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Level Case")]
    public class LevelCase : NodeBase
    {


        /// <summary>
        /// When set, outlets from 0 up to one below the level fire in ascending order before the
        /// level's own outlet. For level 3 that is 0, 1 and 2, then 3.
        /// </summary>
        [SerializeField] private bool _bangAllOpened;
        [SerializeField] private bool _environmentLevel;
        private VoidEvent[] _levels;

        [SerializeField, Outlet] private VoidEvent _level0 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level1 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level2 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level3 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level4 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level5 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level6 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level7 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level8 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level9 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level10 = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _level11 = new VoidEvent();

        [Inlet]
        public void Bang()
        {
            var levelController = SceneSingleton<GameScene>.Instance.LevelController;

            int openedLevelNumber;
            if(_environmentLevel && levelController.CurrentLevel.Number == 11)
            {
                // Level.11の最終環境生成においてはOpendを拡張して使う
                openedLevelNumber = ((Level11)levelController.CurrentLevel).EnvironmentLevelNumber;
            }
            else
            {
                openedLevelNumber = levelController.AnimatorLevelNumber;
            }

            if(_bangAllOpened)
            {
                for (var i = 0; i < openedLevelNumber; i++)
                {
                    _levels[i].Invoke();
                }
            }

            // The array holds twelve outlets, so the level number must be between 0 and 11.
            _levels[openedLevelNumber].Invoke();
        }

        private void Awake()
        {
            _levels = new VoidEvent[] { _level0, _level1, _level2, _level3, _level4, _level5, _level6, _level7, _level8, _level9, _level10, _level11 };
        }
    }
}
