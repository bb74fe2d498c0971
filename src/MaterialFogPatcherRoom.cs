/*
 * Every frame, in the editor as well, sets each listed material's fog start and end to its origin
 * value minus this object's world z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialFogPatcherRoom : MonoBehaviour
{
    [System.Serializable]
    public class Fog
    {
        public string Name;
        public Material Material;
        public float StartOrigin;
        public float EndOrigin;
    }
    
    [SerializeField] private Fog[] _fogs;
    
    private int _fogStartId;
    private int _fogEndId;

    private void OnEnable()
    {
        _fogStartId = Shader.PropertyToID("_FogStart");
        _fogEndId = Shader.PropertyToID("_FogEnd");
    }

    private void Update()
    {
        foreach (var fog in _fogs)
        {
            // For example, StartOrigin 10 with the object at z 4 writes 6; moving the object
            // forward pulls the fog closer.
            fog.Material.SetFloat(_fogStartId, fog.StartOrigin - transform.position.z);
            fog.Material.SetFloat(_fogEndId, fog.EndOrigin - transform.position.z);
        }
    }
}
