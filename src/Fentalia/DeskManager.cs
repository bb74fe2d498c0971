/*
 * Desk component. Its Awake creates a layout generator over Desk, and its Start begins a new game
 * by asking that generator to load the initial layout.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskManager : MonoBehaviour
    {
        public int RowsCount;
        public int ColsCount;

        public GameObject CellsObj;
        public GameObject TilesObj;

        public DeskMatrix Desk;

        public int InitialTilesCount;

        private Cell[] _moveLeftLoop;
        private Cell[] _moveRightLoop;
        private Cell[] _moveUpLoop;
        private Cell[] _moveDownLoop;

        private DeskLayoutGenerator _layoutGenerator;

        private Level _level;

        private MoveDirection _moveDirection;

        public void Awake()
        {
            _layoutGenerator = new DeskLayoutGenerator(Desk);
        }

        public void Start()
        {
            StartNewGame();
        }

        /// <summary>
        /// Needs Awake to have run first, since it uses the generator created there.
        /// </summary>
        public void StartNewGame()
        {
            _layoutGenerator.LoadInitialLayoutFromSettings();
        }
    }
}
