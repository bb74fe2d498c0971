/*
 * Empty component; ExecuteInEditMode lets any callbacks it gains also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeskControllerCellsAligner : MonoBehaviour
{
}
