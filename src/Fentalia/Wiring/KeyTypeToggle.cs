/*
 * Chooses which outlet to fire for one key slot by comparing it with the current level's key count
 * and its last collected key part. A slot beyond the level's keys fires the void outlet. A slot
 * before the last collected key fires full, a later one fires empty, and the key itself fires the
 * outlet for its part number.
 */
using Klak.Wiring;

namespace Fentalia.Wiring
{
    // KeyTypeのタイムラインを切り替える
    [UnityEngine.AddComponentMenu("Klak/Wiring/Kensho/Key Type Toggle")]
    public class KeyTypeToggle : NodeBase
    {
        /// <summary>
        /// One-based in the inspector and made zero-based before it is compared with key numbers.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Range(1, 5)] public int _keyIndex = 1;

        [UnityEngine.SerializeField, Outlet] private VoidEvent _empty = new VoidEvent();
        [UnityEngine.SerializeField, Outlet] private VoidEvent _part1 = new VoidEvent();
        [UnityEngine.SerializeField, Outlet] private VoidEvent _part2 = new VoidEvent();
        [UnityEngine.SerializeField, Outlet] private VoidEvent _part3 = new VoidEvent();
        [UnityEngine.SerializeField, Outlet] private VoidEvent _part4 = new VoidEvent();
        [UnityEngine.SerializeField, Outlet] private VoidEvent _full = new VoidEvent();
        
        [UnityEngine.SerializeField, Outlet] private VoidEvent _void = new VoidEvent();

        [Inlet]
        public void Bang()
        {
            var keyIndex = _keyIndex - 1;//Start from 0

            var levelKeysCount = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.KeysCount;
            if (keyIndex >= levelKeysCount)
            {
                _void.Invoke();
                return;
            }

            var lastCollectedKeyPart = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetLastCollectedKeyPartInfo();

            if (keyIndex < lastCollectedKeyPart.KeyNumber)
            {
                _full.Invoke();
            }
            else if (keyIndex > lastCollectedKeyPart.KeyNumber)
            {
                _empty.Invoke();
            }
            else
            {
                // Part numbers 0 to 3 select part outlets one to four, and any other value counts
                // as full. For example, part 2 fires the third part outlet.
                switch (lastCollectedKeyPart.PartNumber)
                {
                    case 0: _part1.Invoke(); break;
                    case 1: _part2.Invoke(); break;
                    case 2: _part3.Invoke(); break;
                    case 3: _part4.Invoke(); break;
                    default: _full.Invoke(); break;
                }
            }
        }
    }
}
