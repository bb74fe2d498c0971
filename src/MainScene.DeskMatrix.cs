/*
 * Builds the prototype board scene under an inactive "Board" root: a 5 x 5 grid of cell nodes and
 * a Tiles node, the DeskMatrix that owns both, and the mover and manager wired to that same
 * matrix. It also makes three simple element templates and one complex one. The playground and
 * BasicGameplay share the same simple templates, and the four buttons call BasicGameplay directly.
 * Every field is set while the root is inactive, and the root is activated last.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prototype board, a scene of its own: a DeskMatrix of 5 x 5 cells with its mover and manager,
/// BasicGameplay placing its initial elements (three match groups), buttons "Play", "Stop", "Pause"
/// and "Resume", and the playground's element prefabs (the three simple ones and an L-shaped complex one).
/// </summary>
public static partial class MainScene
{
	public const string DeskMatrixName = "DeskMatrix";

	private const int BoardSize = 5;

	private static void BuildDeskMatrix()
	{
		var root = new GameObject("Board").transform;
		// Kept inactive during the build so each added component's Awake runs only at the final
		// SetActive, with its fields already set.
		root.gameObject.SetActive(false);
		var prefabs = Node(root, "Prefabs");
		// Stays inactive after the root is activated, so the templates under it never run on their
		// own.
		prefabs.gameObject.SetActive(false);

		var desk = Node(root, "Desk");
		var cells = Node(desk, "Cells");
		for (var i = 0; i < BoardSize * BoardSize; i++)
		{
			// Row-major layout: cell i sits at column i % 5 and row i / 5, going down; for
			// example, cell 7 lands at (2, -1, 0).
			Node(cells, "Cell" + i).localPosition = new Vector3(i % BoardSize, -(i / BoardSize), 0f);
		}
		var tiles = Node(desk, "Tiles");
		var matrix = desk.gameObject.AddComponent<DeskMatrix>();
		Set(matrix, "_rows", BoardSize);
		Set(matrix, "_cols", BoardSize);
		Set(matrix, "_cellsRoot", cells);
		Set(matrix, "_tilesRoot", tiles);
		var mover = desk.gameObject.AddComponent<DeskMatrixMover>();
		Set(mover, "_deskMatrix", matrix);
		// The add animation's curve rises from 0 to 1 by time 0.2.
		Set(Get<object>(mover, "_addCurve"), "Curve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f)));
		var manager = desk.gameObject.AddComponent<DeskManager>();
		manager.RowsCount = manager.ColsCount = BoardSize;
		manager.CellsObj = cells.gameObject;
		manager.TilesObj = tiles.gameObject;
		manager.Desk = matrix;

		var elements = new SimpleElement[3];
		for (var group = 0; group < elements.Length; group++)
		{
			elements[group] = Add<SimpleElement>(prefabs, "Element" + group);
			elements[group].MatchGroup = group;
		}
		var complex = Add<ComplexElement>(prefabs, "Complex0");
		// Row 0 holds elements 0 and 1, and row 1 an empty slot and then element 2, making an L of
		// three cells.
		Set(complex, "_initialSimpleElementsLayout", new[]
		{
			HorizontalArrayGameObject.FromArray(new[] { elements[0].gameObject, elements[1].gameObject }),
			HorizontalArrayGameObject.FromArray(new[] { null, elements[2].gameObject })
		});
		var playground = root.gameObject.AddComponent<DeskMatrixPlayground>();
		Set(playground, "_simplePrefabs", elements);
		Set(playground, "_complexPrefabs", new[] { complex });

		var gameplay = root.gameObject.AddComponent<BasicGameplay>();
		Set(gameplay, "_deskMatrix", matrix);
		Set(gameplay, "_deskMatrixMover", mover);
		Set(gameplay, "_simpleElementPrefabs", elements);
		Add<Button>(root, "Play").onClick.AddListener(() => gameplay.Play());
		Add<Button>(root, "Stop").onClick.AddListener(() => gameplay.Stop());
		Add<Button>(root, "Pause").onClick.AddListener(() => gameplay.Pause());
		Add<Button>(root, "Resume").onClick.AddListener(() => gameplay.Resume());

		root.gameObject.SetActive(true);
	}
}
